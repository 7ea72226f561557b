/*
 * Plays the sprites in gif one after another on this object's SpriteRenderer, starting from
 * gif[0]. Frames advance only while stop is true. With loop set, playback wraps to the first
 * sprite; otherwise it stays on the last.
 */
using UnityEngine;

public class kantangif : MonoBehaviour
{
    public Sprite[] gif;
    private int framesLeft;
    private int spriteIndex;
    [SerializeField]
    private bool loop;

    public int frame = 1;
    SpriteRenderer spriteRenderer;

    public bool stop = false;
    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = gif[0];
        framesLeft = frame;
    }

    // Update is called once per frame
    void Update()
    {
        if (stop)
        {
            // Each sprite lasts frame + 1 Updates. With frame = 1, framesLeft goes from 1 to 0,
            // and the next Update advances the sprite.
            if (framesLeft == 0)
            {
                spriteIndex++;
                if (spriteIndex == gif.Length && loop)
                {
                    spriteIndex = 0;
                }
                else if (spriteIndex >= gif.Length)
                {
                    spriteIndex = gif.Length - 1;
                }
                spriteRenderer.sprite = gif[spriteIndex];
                framesLeft = frame;
            }
            else
            {
                framesLeft--;
            }
        }
    }
}
