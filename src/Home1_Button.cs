/*
 * Keeps a button label's localization key in step with an integer parameter of the Utage
 * AdvEngine, polling the parameter each frame and refreshing the label only when the value
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Utage;

public class Home1_Button : MonoBehaviour
{
    // Advスクリプトで定義したパラメータ名
    public string paramName = "Param_ID1の実行回数"; 
    [System.Serializable]
    public class LocalizeEntry
    {
        public int threshold;
        public string key;
    }

    public AdvEngine engine;
    public UguiLocalize buttonTextLocalize;
    public List<LocalizeEntry> localizeEntries;

    private int lastParamValue = -1; // 前回のパラメータ値を保存

    void Start()
    {
        UpdateLocalizedText();
    }

    void Update()
    {
        // 毎フレームパラメータを取得して、変化したら更新
        int current = engine.Param.GetParameterInt(paramName);
        if (current != lastParamValue) // 変化していたら
        {
            UpdateLocalizedText();
	    lastParamValue = current;
        }
    }

    void UpdateLocalizedText()
    {
        int param = engine.Param.GetParameterInt(paramName);
        // Takes the first entry in list order whose threshold the value reaches, so higher
        // thresholds must come first: with thresholds [5, 0], a value of 3 picks the 0 entry, and
        // a value below every threshold leaves the text as it is.
        foreach (var entry in localizeEntries)
        {
            if (param >= entry.threshold)
            {
                buttonTextLocalize.Key = entry.key;
                buttonTextLocalize.OnLocalize();
                break;
            }
        }
    }
}
