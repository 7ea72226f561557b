/*
 * Controls a screen of an Utage scene. Awake picks the background objects by platform, and Start
 * turns off skip and auto page. Update polls event counters each frame. Only when the event count
 * plus the character-event count differs from the cached Cnt_event does it redraw the sliders,
 * decide which home buttons can be pressed (with separate rules under the trial flag) and show or
 * hide minigameNew. Cnt_event starts at 0, so while both counters are 0 that block never runs.
 * Right-click jumps to the Menu scenario.
 */
using UnityEngine;
using UnityEngine.UI;
using Utage;

public class Home : MonoBehaviour
{
    AdvEngine engine;

    int Cnt_event;


    void Awake()
    {
        //ウェブバージョンとスマホ・タブレットバージョンはムービーオブジェなし
        Image web = GameObject.Find("homeWebGLBg").GetComponent<Image>();
        // GameObject.Find only returns active objects, so both objects must be active when Awake
        // runs.
        RawImage mov = GameObject.Find("homeMovie").GetComponent<RawImage>();

        // WebGL and Android take the same branch (background image on, movie off), while other
        // platforms show both.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            web.gameObject.SetActive(true);
            mov.gameObject.SetActive(false);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {//Android の場合
            web.gameObject.SetActive(true);
            mov.gameObject.SetActive(false);
        }
        else
        {
            web.gameObject.SetActive(true);
            mov.gameObject.SetActive(true);
        }
    }

    void Start()
    {
        engine = FindObjectOfType<AdvEngine>();
        if (engine != null)
        {
            // Skip and auto page are turned off on entry, and again whenever the counters change.
            engine.Config.IsSkip = false;
            engine.Config.IsAutoBrPage = false;
        }
        else
        {
            Debug.LogError("AdvEngineが見つかりません。");
        }
    }
    // Update is called once per frame
    void Update()
    {
        bool TESTC;

        int Evecnt;
        int ID1cnt;
        int ID2cnt;
        int ID3cnt;
        int ID4cnt;
        int ID5cnt;
        int C_Evecnt;

        TESTC = engine.Param.GetParameterBoolean("Param_体験版");

        Evecnt = engine.Param.GetParameterInt("Param_イベントの実行回数");
        ID1cnt = engine.Param.GetParameterInt("Param_ID1の実行回数");
        ID2cnt = engine.Param.GetParameterInt("Param_ID2の実行回数");
        ID3cnt = engine.Param.GetParameterInt("Param_ID3の実行回数");
        ID4cnt = engine.Param.GetParameterInt("Param_ID4の実行回数");
        ID5cnt = engine.Param.GetParameterInt("Param_ID5の実行回数");
        C_Evecnt = engine.Param.GetParameterInt("Param_キャライベントの実行回数");

        Button Home1, Home2, Home3, Home4, Home5;

        Slider SliderHome1, SliderHome2, SliderHome3, SliderHome4;

        // Inactive objects are included so minigameNew can still be found and re-enabled after it
        // was hidden, which GameObject.Find could not do.
        GameObject[] go = FindObjectsOfType<GameObject>(true);

        engine = FindObjectOfType<AdvEngine>();
        if (engine == null)
        {
            Debug.LogError("AdvEngineが見つかりません。");
            return;
        }


        if (Cnt_event != Evecnt + C_Evecnt)
        {
            engine.Config.IsSkip = false;
            engine.Config.IsAutoBrPage = false;

            Debug.Log("イベント：" + Evecnt.ToString() + "回目");
            Debug.Log("ID1：" + ID1cnt.ToString() + "回目");
            Debug.Log("ID2：" + ID2cnt.ToString() + "回目");
            Debug.Log("ID3：" + ID3cnt.ToString() + "回目");
            Debug.Log("ID4：" + ID4cnt.ToString() + "回目");
            Debug.Log("ID5：" + ID5cnt.ToString() + "回目");

            // The cache is updated before the write further down, so raising Param_イベントの実行回数 there
            // makes the next frame's sum differ and run this block again.
            Cnt_event = Evecnt + C_Evecnt;

            //step01ないID
            Home1 = GameObject.Find("home1").GetComponent<Button>();
            Home2 = GameObject.Find("home2").GetComponent<Button>();
            Home3 = GameObject.Find("home3").GetComponent<Button>();
            Home4 = GameObject.Find("home4").GetComponent<Button>();
            Home5 = GameObject.Find("home5").GetComponent<Button>();

            SliderHome1 = GameObject.Find("SliderHome1").GetComponent<Slider>();
            SliderHome2 = GameObject.Find("SliderHome2").GetComponent<Slider>();
            SliderHome3 = GameObject.Find("SliderHome3").GetComponent<Slider>();
            SliderHome4 = GameObject.Find("SliderHome4").GetComponent<Slider>();
            Slider SliderHome5 = GameObject.Find("SliderHome5").GetComponent<Slider>();

            // The sliders end non-interactive, so they only display the ID counts.
            SliderHome1.interactable = true;
            SliderHome2.interactable = true;
            SliderHome3.interactable = true;
            SliderHome4.interactable = true;
            SliderHome5.interactable = true;

            SliderHome1.value = ID1cnt;
            SliderHome2.value = ID2cnt;
            SliderHome3.value = ID3cnt;
            SliderHome4.value = ID4cnt;
            SliderHome5.value = ID5cnt;


            SliderHome1.interactable = false;
            SliderHome2.interactable = false;
            SliderHome3.interactable = false;
            SliderHome4.interactable = false;
            SliderHome5.interactable = false;


            if (TESTC)
            {
                // In the trial, after three events Home1 is off and Home2..Home5 stay usable only
                // for IDs that have never run. For example, ID2cnt=1 with the rest at 0 leaves
                // Home3, Home4 and Home5 on. Before three events only Home1 is usable.
                if (Evecnt >= 3)
                {
                    Home1.interactable = false;
                    Home2.interactable = false;
                    Home3.interactable = false;
                    Home4.interactable = false;
                    Home5.interactable = false;
                    if (ID2cnt <= 0)
                    {
                        Home2.interactable = true;
                    }
                    if (ID3cnt <= 0)
                    {
                        Home3.interactable = true;
                    }
                    if (ID4cnt <= 0)
                    {
                        Home4.interactable = true;
                    }
                    if (ID5cnt <= 0)
                    {
                        Home5.interactable = true;
                    }
                }
                else
                {
                    Home1.interactable = true;
                    Home2.interactable = false;
                    Home3.interactable = false;
                    Home4.interactable = false;
                    Home5.interactable = false;
                }

            }
            else
            {
                //フラグを直接書き換え
                if (Evecnt == 3 && 1 <= C_Evecnt)
                {
                    // With exactly 3 events and at least one character event, the count is raised
                    // to 4 and re-read, so the checks below see 4. For example, counts 3 and 1
                    // cache 4, then the next frame sees 4+1=5 and redraws again.
                    engine.Param.SetParameterInt("Param_イベントの実行回数", 4);
                    Evecnt = engine.Param.GetParameterInt("Param_イベントの実行回数");
                }

                if (Evecnt >= 3)
                {
                    Home1.interactable = true;
                    Home2.interactable = true;
                    Home3.interactable = true;
                    Home4.interactable = true;
                    Home5.interactable = true;

                    // Home1 closes once ID1 has run four times, whatever the other counts are.
                    if (ID1cnt >= 4)
                    {
                        Home1.interactable = false;
                    }

                    // The first of ID2..ID5 to reach two runs, checked in this order, locks the
                    // other three. For example, ID3cnt=2 together with ID4cnt=2 takes only the ID3
                    // branch, leaving Home3 on and Home2, Home4 and Home5 off.
                    if (ID2cnt >= 2)
                    {
                        Home3.interactable = false;
                        Home4.interactable = false;
                        Home5.interactable = false;
                    }
                    else if (ID3cnt >= 2)
                    {
                        Home2.interactable = false;
                        Home4.interactable = false;
                        Home5.interactable = false;
                    }
                    else if (ID4cnt >= 2)
                    {
                        Home2.interactable = false;
                        Home3.interactable = false;
                        Home5.interactable = false;
                    }
                    else if (ID5cnt >= 2)
                    {
                        Home2.interactable = false;
                        Home3.interactable = false;
                        Home4.interactable = false;
                    }
                }
                else
                {
                    // With fewer than three events, only Home1 is usable.
                    Home1.interactable = true;
                    Home2.interactable = false;
                    Home3.interactable = false;
                    Home4.interactable = false;
                    Home5.interactable = false;
                }
            }

            //ミニゲーム
            foreach (GameObject value in go)
            {
                if (value.name == "minigameNew")
                {
                    // minigameNew is shown only while exactly one event has run; the loop stops at
                    // the first object with that name.
                    if (Evecnt == 1)
                    {
                        value.SetActive(true);
                    }
                    else
                    {
                        value.SetActive(false);
                    }
                    break;
                }
            }
        }//終了

        // 右クリックはカウンターが変わらないフレームでも受け付ける
        if (InputUtil.IsMouseRightButtonDown())
        {
            engine.JumpScenario("Menu");
        }
    }
}
