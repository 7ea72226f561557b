/*
 * Keeps per-character talk state in engine parameters keyed by a C{id}_ prefix, for a SendMessage
 * Talk command whose operation is in Arg2. Start marks the current character as talked today and
 * stamps today's day. DailyClose walks every character whose talked-today parameter exists, turns
 * a set flag into a talk-count increment plus a date stamp, and clears the flag. ResetDaily only
 * clears the flags. The C0_ slot mirrors the current character, subject to the static switches.
 * Reads fall back to defaults and writes swallow exceptions, so missing parameters never stop the
 * scenario.
 */
using System.Collections.Generic;
using UnityEngine;
using Utage;

public static class TalkCommands
{
    /// <summary>
    /// Static switches are shared by every call; when one is false, that operation leaves the C0_
    /// mirror untouched except in ResetDaily.
    /// </summary>
    public static bool updateMirrorOnStart = true;
    public static bool updateMirrorOnDailyClose = true;

    /// <summary>
    /// EnumerateCharIds probes ids 1 to this bound only, so characters above it are never counted
    /// or reset.
    /// </summary>
    private const int MaxScanId = 100; // 無限ループ防止。必要に応じて増やでOK。

    public static void Handle(AdvEngine engine, AdvCommandSendMessage cmd)
    {
        // Unknown operations are only logged; no parameter is touched.
        switch (cmd.Arg2) // SendMessage, Talk, <Op>
        {
            case "Start":
                TalkStart(engine);
                break;
            case "DailyClose":
                TalkDailyClose(engine);
                break;
            case "ResetDaily":
                TalkResetDaily(engine);
                break;
            default:
                Debug.LogError("[Talk] Unknown subcommand: " + cmd.Arg2);
                break;
        }
    }

    /// <summary>
    /// Always false, so Talk never holds the scenario.
    /// </summary>
    public static bool? Wait(AdvEngine engine, AdvCommandSendMessage cmd) => false;

    // =========================
    // 実装
    // =========================

    private static void TalkStart(AdvEngine engine)
    {
        int cid = GetCurrentCharId(engine);
        // A missing id gives -1 and zero is also rejected; either way Start writes nothing.
        if (cid <= 0) { Debug.LogError("[Talk] 現在キャラID が未設定または不正です"); return; }

        // A missing day parameter stamps 0 as the date.
        int today = GetIntSafe(engine, "現在日", 0);
        string prefix = $"C{cid}_";

        TrySetBool(engine, prefix + "本日会話済み", true);
        TrySetInt(engine,  prefix + "最終会話日", today);

        if (updateMirrorOnStart)
        {
            TrySetBool(engine, "C0_本日会話済み", true);
            TrySetInt(engine,  "C0_最終会話日", today);
            Debug.Log($"[Talk] Start → {prefix} & C0_ 本日会話済み=true, 最終会話日={today}");
        }
        else
        {
            Debug.Log($"[Talk] Start → {prefix} 本日会話済み=true, 最終会話日={today} (C0更新なし)");
        }
    }

    private static void TalkDailyClose(AdvEngine engine)
    {
        int today = GetIntSafe(engine, "現在日", 0);

        // 「現在キャラID」を取得（C0_ の会話回数ミラー更新用）
        int cid = GetCurrentCharId(engine);

        foreach (var id in EnumerateCharIds(engine))
        {
            string prefix = $"C{id}_";
            // Example: C3_会話回数 is 2 and the flag is set, so the count becomes 3, the flag clears
            // and the date becomes today; if the current id is 3 and mirroring is on, C0_ receives
            // the same values.
            if (GetBoolSafe(engine, prefix + "本日会話済み", false))
            {
                int kaiwa = GetIntSafe(engine, prefix + "会話回数", 0);
                TrySetInt(engine,  prefix + "会話回数", kaiwa + 1);
                TrySetBool(engine, prefix + "本日会話済み", false);
                TrySetInt(engine,  prefix + "最終会話日", today);

                // Only the current character is mirrored; when its id is -1, no enumerated id
                // matches and C0_ is not written here.
                if (updateMirrorOnDailyClose && id == cid)
                {
                    TrySetInt(engine,  "C0_会話回数", kaiwa + 1);
                    TrySetBool(engine, "C0_本日会話済み", false);
                    TrySetInt(engine,  "C0_最終会話日", today);
                }
                Debug.Log($"[Talk] DailyClose → {prefix} 会話回数={kaiwa + 1}");
            }
            else
            {
                // Characters not talked to today only get their flag cleared; their count and last
                // date stay.
                TrySetBool(engine, prefix + "本日会話済み", false);

                if (updateMirrorOnDailyClose && id == cid)
                {
                    TrySetBool(engine, "C0_本日会話済み", false);
                    // 会話回数・最終会話日は変更しない
                }
            }
        }

        Debug.Log("[Talk] DailyClose done");
    }

    private static void TalkResetDaily(AdvEngine engine)
    {
        foreach (var id in EnumerateCharIds(engine))
        {
            TrySetBool(engine, $"C{id}_本日会話済み", false);
        }
        // C0_ is cleared unconditionally, regardless of the mirror switches.
        TrySetBool(engine, "C0_本日会話済み", false);
        Debug.Log("[Talk] ResetDaily done");
    }

    // =========================
    // ユーティリティ
    // =========================

    private static int GetCurrentCharId(AdvEngine engine)
    {
        // -1 marks a missing or unreadable current id and is rejected by TalkStart.
        try { return engine.Param.GetParameterInt("現在キャラID"); }
        catch { return -1; }
    }

    private static IEnumerable<int> EnumerateCharIds(AdvEngine engine)
    {
        // Ids need not be contiguous: each id whose bool read throws is skipped and scanning
        // continues up to MaxScanId.
        var list = new List<int>(32);
        for (int i = 1; i <= MaxScanId; i++)
        {
            try
            {
                // 存在チェックを兼ねて bool を読む（無ければ例外）
                engine.Param.GetParameterBoolean($"C{i}_本日会話済み");
                list.Add(i);
            }
            catch { /* 不在はスキップ */ }
        }
        return list;
    }

    private static int GetIntSafe(AdvEngine engine, string key, int fallback = 0)
    {
        try { return engine.Param.GetParameterInt(key); }
        catch { return fallback; }
    }

    private static bool GetBoolSafe(AdvEngine engine, string key, bool fallback = false)
    {
        try { return engine.Param.GetParameterBoolean(key); }
        catch { return fallback; }
    }

    /// <summary>
    /// Writes go through TrySetParameter and any exception is ignored, so a write to a missing key
    /// is dropped silently.
    /// </summary>
    private static void TrySetInt(AdvEngine engine, string key, int value)
    {
        try { engine.Param.TrySetParameter(key, value); } catch { /* 無い場合は無視 */ }
    }

    private static void TrySetBool(AdvEngine engine, string key, bool value)
    {
        try { engine.Param.TrySetParameter(key, value); } catch { /* 無い場合は無視 */ }
    }
}
