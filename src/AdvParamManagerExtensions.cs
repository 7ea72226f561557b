/*
 * Reads a parameter as a bool whatever type it is stored as. It returns defaultValue when the
 * manager is null, the key is missing, the value is null or the value cannot be interpreted.
 */
using Utage;

public static class AdvParamManagerExtensions
{
    public static bool GetParameterBooleanSafe(this AdvParamManager pm, string key, bool defaultValue)
    {
        if (pm == null) return defaultValue;

        // 値を取得して bool に解釈（bool/int/float/string いずれも想定）
        if (pm.TryGetParameter(key, out var payload) && payload != null)
        {
            switch (payload)
            {
                case bool b: return b;
                case int i: return i != 0;
                case float f: return System.Math.Abs(f) > float.Epsilon;
                case string s:
                    // Strings are tried as bool, then int, then float: "True" and "1" are true,
                    // "0" is false, and "abc" gives defaultValue.
                    if (bool.TryParse(s, out var pb)) return pb;
                    if (int.TryParse(s, out var pi)) return pi != 0;
                    if (float.TryParse(s, out var pf)) return System.Math.Abs(pf) > float.Epsilon;
                    break;
            }
        }

        return defaultValue;
    }
}
