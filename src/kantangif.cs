using UnityEngine;

public class kantangif : MonoBehaviour
{
    public Sprite[] gif;
    private int noko;
    private int gyao;
    [SerializeField]
    private bool loop;

    public int frame = 1;
    SpriteRenderer hoge;

    public bool stop = false;
    // Start is called before the first frame update
    void Start()
    {
        hoge = this.gameObject.GetComponent<SpriteRenderer>();
        hoge.sprite = gif[0];
        noko = frame;
    }

    // Update is called once per frame
    void Update()
    {
        if (stop)
        {
            if (noko == 0)
            {
                gyao++;
                if (gyao == gif.Length && loop)
                {
                    gyao = 0;
                }
                else if (gyao >= gif.Length)
                {
                    gyao = gif.Length - 1;
                }
                hoge.sprite = gif[gyao];
                noko = frame;
            }
            else
            {
                noko--;
            }
        }
    }
}
