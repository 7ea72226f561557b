/*
 * Adds a signed amount to one of five item-count parameters, floors the result at zero, and
 * publishes the change through a group of 直近アイテム parameters, setting the popup flag last. Handle
 * acts only on the command name IncItemCount, and Wait always returns false. Tokens are gathered
 * by reflection from Arg1–Arg10 and StringArgs. The first token that is "random" or an integer
 * from 1 to 5 picks the slot. The first later integer or "rand:lo:hi" token picks the amount,
 * which defaults to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utage;

/// <summary>
/// SendMessage でアイテム所持数を増減するカスタムコマンド群。
/// IncItemCount のみを実コマンドとして処理する。
/// </summary>
public static class ItemCountCommands
{
    /// <summary>
    /// The slot range is inclusive. Random selection passes MaxSlot + 1 because the int overload of
    /// Random.Range excludes its upper bound.
    /// </summary>
    private const int MinSlot = 1;
    private const int MaxSlot = 5;

    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        if (command.Name == "IncItemCount")
        {
            DoIncItemCount(engine, command);
        }
    }

    public static bool Wait(AdvEngine engine, AdvCommandSendMessage command)
    {
        return false;
    }

    private static void DoIncItemCount(AdvEngine engine, AdvCommandSendMessage command)
    {
        if (engine == null)
        {
            Debug.LogError("[IncItemCount] AdvEngine not found");
            return;
        }

        var tokens = CollectTokens(command);
        if (tokens.Count == 0)
        {
            Debug.LogError("[IncItemCount] 引数不足。例: SendMessage, IncItemCount, 3, 2");
            return;
        }

        // 1) スロット
        int slotIdxInTokens = -1;
        int slotNumber = -1;
        for (int i = 0; i < tokens.Count; i++)
        {
            var tok = tokens[i]?.Trim().ToLower();
            if (string.IsNullOrEmpty(tok)) continue;

            if (tok == "random")
            {
                slotNumber = UnityEngine.Random.Range(MinSlot, MaxSlot + 1);
                slotIdxInTokens = i;
                break;
            }

            // Integers outside 1..5 are passed over, so tokens ["7", "2", "4"] give slot 2 and
            // amount 4.
            if (int.TryParse(tok, out int n))
            {
                if (n >= MinSlot && n <= MaxSlot)
                {
                    slotNumber = n;
                    slotIdxInTokens = i;
                    break;
                }
            }
        }
        if (slotIdxInTokens < 0)
        {
            Debug.LogError("[IncItemCount] 対象スロットが見つかりません（1-5 または random を指定）");
            return;
        }

        // 2) 増減値
        int delta = 1;
        for (int t = slotIdxInTokens + 1; t < tokens.Count; t++)
        {
            var tok = tokens[t]?.Trim().ToLower();
            if (string.IsNullOrEmpty(tok)) continue;

            // "rand:5:2" is swapped to 2..5, and any of 2, 3, 4 or 5 can be drawn. A malformed
            // rand token is skipped and the search goes on.
            if (tok.StartsWith("rand:"))
            {
                var parts = tok.Split(':');
                if (parts.Length == 3
                    && int.TryParse(parts[1], out int lo)
                    && int.TryParse(parts[2], out int hi))
                {
                    if (lo > hi) { var tmp = lo; lo = hi; hi = tmp; }
                    delta = UnityEngine.Random.Range(lo, hi + 1);
                    break;
                }
            }
            else if (int.TryParse(tok, out int dv))
            {
                delta = dv;
                break;
            }
        }

        string keyCount = $"アイテム{slotNumber}_所持数";
        string keyName = $"アイテム{slotNumber}_名前";

        // 現在値取得
        int current = GetParamIntCompat(engine, keyCount, 0);

        // 更新値（クランプ: 下限0, 上限= int.MaxValue）
        long newLong = (long)current + (long)delta;
        // The sum is taken in long before clamping, so int overflow cannot occur. Current 2 with
        // amount -5 gives 0, making the effective change -2.
        int newVal = (int)Mathf.Clamp(newLong, 0, int.MaxValue);

        // 実効デルタ（クランプでの差分反映）
        int effectiveDelta = newVal - current;

        // 書き戻し
        engine.Param.TrySetParameter(keyCount, newVal);

        // 名前
        string itemName = GetParamStringCompat(engine, keyName, "");
        if (string.IsNullOrEmpty(itemName))
        {
            // フォールバック: スロット番号
            itemName = $"アイテム{slotNumber}";
        }

        // ★ ポップアップ用の通知パラメータを1回で設定
        engine.Param.TrySetParameter("直近アイテム_スロット", slotNumber);
        engine.Param.TrySetParameter("直近アイテム_名前", itemName);
        // Receives the requested amount, not the clamped one. In the example above this is -5,
        // while 実効増減値 gets -2.
        engine.Param.TrySetParameter("直近アイテム_増減値", delta);
        engine.Param.TrySetParameter("直近アイテム_変更前所持数", current);
        engine.Param.TrySetParameter("直近アイテム_変更後所持数", newVal);
        engine.Param.TrySetParameter("直近アイテム_実効増減値", effectiveDelta);
        // ポップアップ発火トリガー
        engine.Param.TrySetParameter("直近アイテム_ポップアップ", true);

        // ログ
        Debug.Log($"[IncItemCount] アイテム{slotNumber}_所持数: {current} -> {newVal} (delta={delta}, effective={effectiveDelta}, slot={slotNumber}, name='{itemName}')");
    }

    /// <summary>
    /// Empty or null values are left out, so token positions do not match argument numbers. An Arg
    /// property that is missing or throws is simply skipped.
    /// </summary>
    private static List<string> CollectTokens(AdvCommandSendMessage cmd)
    {
        var list = new List<string>();

        // 逐次アクセス（存在する分だけ）
        for (int i = 1; i <= 10; i++)
        {
            try
            {
                var t = cmd.GetType();
                var pi = t.GetProperty($"Arg{i}");
                if (pi != null)
                {
                    var s = pi.GetValue(cmd)?.ToString();
                    if (!string.IsNullOrEmpty(s)) list.Add(s);
                }
            }
            catch { }
        }

        // StringArgs（ある場合）も拾う
        try
        {
            var t = cmd.GetType();
            var pi = t.GetProperty("StringArgs");
            if (pi != null)
            {
                var arr = pi.GetValue(cmd) as System.Collections.Generic.IList<string>;
                if (arr != null)
                {
                    foreach (var s in arr)
                        if (!string.IsNullOrEmpty(s)) list.Add(s);
                }
            }
        }
        catch { }

        return list;
    }

    // ==== パラメータ取得ヘルパ ====
    private static int GetParamIntCompat(AdvEngine engine, string key, int def = 0)
    {
        // Both helpers return the default when the engine or its parameter manager is null or the
        // read throws. An unknown slot key therefore reads as count 0 and an empty name.
        if (engine == null || engine.Param == null) return def;

        try   { return engine.Param.GetParameterInt(key); }
        catch { return def; }
    }
    private static string GetParamStringCompat(AdvEngine engine, string key, string def = "")
    {
        if (engine == null || engine.Param == null) return def;

        try   { return engine.Param.GetParameterString(key); }
        catch { return def; }
    }
}
