/*
 * Recounts staying humans and non-humans over C1 to C50 and writes the totals into 宿泊人数_人間 and
 * 宿泊人数_人外. Handle only checks its arguments and returns silently if either is null. CountAndWrite
 * does the scan, using TryGetBool to read flags stored as booleans or as text, and TrySetInt to
 * write with several fallbacks.
 */
using UnityEngine;
using Utage;

/// <summary>
/// SetCount の C#版。
/// C1～C50 の「宿泊中フラグ」「人外フラグ」を集計して、
/// 「宿泊人数_人間」 と 「宿泊人数_人外」 に書き込む。
/// </summary>
public static class SetCountCommands
{
    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        if (engine == null || command == null) return;
        CountAndWrite(engine);
    }

    private static void CountAndWrite(AdvEngine engine)
    {
        AdvParamManager pm = engine.Param;

        int human = 0;
        int youkai = 0;

        for (int n = 1; n <= 50; n++)
        {
            string keyStay = $"C{n}_宿泊中フラグ";
            string keyYoukai = $"C{n}_人外フラグ";

            bool staying;
            // Characters whose stay flag cannot be read at all are skipped, the same as characters
            // who are not staying.
            if (!TryGetBool(pm, keyStay, out staying))
                continue;

            if (!staying) continue;

            bool isYoukai;
            // A missing or unreadable non-human flag counts the character as human.
            if (TryGetBool(pm, keyYoukai, out isYoukai) && isYoukai)
                youkai++;
            else
                human++;
        }

        // Int型のパラメータに書く
        bool okHuman = TrySetInt(pm, "宿泊人数_人間", human);
        bool okYoukai = TrySetInt(pm, "宿泊人数_人外", youkai);

        if (!okHuman) Debug.LogWarning($"[SetCount] Param not found or type mismatch (Int): 宿泊人数_人間");
        if (!okYoukai) Debug.LogWarning($"[SetCount] Param not found or type mismatch (Int): 宿泊人数_人外");

        Debug.Log($"[SetCount] 宿泊人数_人間={human}, 宿泊人数_人外={youkai}");
    }

    // ---- 安定したキーアクセス（存在しない・型違いでも例外を投げない）----

    private static bool TryGetBool(AdvParamManager pm, string key, out bool value)
    {
        value = false;
        if (pm == null) return false;
        try
        {
            value = pm.GetParameterBoolean(key);
            return true;
        }
        catch
        {
            try
            {
                // 文字列で保持されている場合も救済
                string s = pm.GetParameterString(key);
                // Text is accepted when bool.TryParse takes it, or as 1 or 0 after trimming, so "
                // 1 " reads true, while "yes" or an empty value makes the read fail.
                if (!string.IsNullOrEmpty(s))
                {
                    bool b;
                    if (bool.TryParse(s, out b)) { value = b; return true; }
                    s = s.Trim();
                    if (s == "1") { value = true; return true; }
                    if (s == "0") { value = false; return true; }
                    if (s.Equals("TRUE", System.StringComparison.OrdinalIgnoreCase)) { value = true; return true; }
                    if (s.Equals("FALSE", System.StringComparison.OrdinalIgnoreCase)) { value = false; return true; }
                }
            }
            catch { }
            return false;
        }
    }

    private static bool TrySetInt(AdvParamManager pm, string key, int value)
    {
        if (pm == null) return false;
        // Three write attempts run in order: typed int, TrySetParameter, then text. True means one
        // of them succeeded, and a false result from TrySetParameter moves on to the text write.
        try
        {
            // Typed があれば最優先
            pm.SetParameterInt(key, value);
            return true;
        }
        catch
        {
            try
            {
                // 非ジェネリックAPIは成功可否を bool で返す
                if (pm.TrySetParameter(key, value)) return true;
            }
            catch { }

            // 最後の手段：文字列で保存
            try
            {
                pm.SetParameterString(key, value.ToString());
                return true;
            }
            catch { return false; }
        }
    }
}
