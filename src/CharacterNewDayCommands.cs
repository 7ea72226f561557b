/*
 * Gives each character index in a range a new current location, drawn at random either from that
 * character's own comma-separated candidate list or, in global mode, from one shared pool. Handle
 * parses options from Arg2–Arg6, expands the range into an index list and then dispatches on the
 * mode. Each update first copies the old current location to the previous-day parameter. With
 * dryrun:true the choice is only logged and nothing is written.
 */
using UnityEngine;
using Utage;
using System;
using System.Collections.Generic;
using System.Linq;

public static class CharacterNewDayCommands
{
    /// <summary>
    /// The default range is inclusive at both ends, so without a range option indices 0 through 50
    /// (51 characters) are processed.
    /// </summary>
    private const int MinIndexDefault = 0;   // C0..（従来互換）
    private const int MaxIndexDefault = 50;  // ..C50

    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        if (engine == null) { Debug.LogError("[CharacterNewDay] Engine is null"); return; }

        var opt = ParseOptions(command);
        var indices = BuildIndices(opt.RangeMin, opt.RangeMax);

        // The mode comparison ignores case, so "Global" or "mode:GLOBAL" both select the shared
        // pool. Every other value, including a misspelling, falls through to per-character mode.
        if (string.Equals(opt.Mode, "global", StringComparison.OrdinalIgnoreCase))
        {
            // 「キャラ配置場所」の共通プールから、指定範囲の各キャラへランダムに割り当て
            RunGlobal(engine, indices, opt);
        }
        else
        {
            // 推奨: 各キャラ Cn_配置される場所 から個別ランダム
            RunPerCharacter(engine, indices, opt);
        }
    }

    /* ===================== Options parsing ===================== */

    private class Options
    {
        public string Mode = "perchar"; // or "global"
        public bool NoRepeat = false;
        public bool DryRun = false;
        public int RangeMin = MinIndexDefault;
        public int RangeMax = MaxIndexDefault;
    }

    private static Options ParseOptions(AdvCommandSendMessage command)
    {
        var opt = new Options();

        var tokens = new List<string>();

        string a2 = command.ParseCellOptional(AdvColumnName.Arg2, "");
        string a3 = command.ParseCellOptional(AdvColumnName.Arg3, "");
        string a4 = command.ParseCellOptional(AdvColumnName.Arg4, "");
        string a5 = command.ParseCellOptional(AdvColumnName.Arg5, "");
        string a6 = command.ParseCellOptional(AdvColumnName.Arg6, "");

        // Non-blank cells are joined with spaces and split again on whitespace. One cell may hold
        // several tokens, e.g. "norepeat:true range:0-37", and tokens may also be spread over
        // several cells.
        string joined = string.Join(" ", new[] { a2, a3, a4, a5, a6 }.Where(s => !string.IsNullOrWhiteSpace(s)));
        if (!string.IsNullOrWhiteSpace(joined))
        {
            tokens.AddRange(joined.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
        }

        foreach (var t in tokens)
        {
            // Splits at the first colon only. The key is lowercased but the value keeps its case,
            // and unknown keys are ignored. A token without a colon is only checked as a bare mode
            // word.
            var kv = t.Split(new[] { ':' }, 2);
            if (kv.Length == 2)
            {
                var key = kv[0].Trim().ToLower();
                var val = kv[1].Trim();

                switch (key)
                {
                    case "mode": opt.Mode = val; break;
                    case "norepeat": opt.NoRepeat = string.Equals(val, "true", StringComparison.OrdinalIgnoreCase); break;
                    case "dryrun": opt.DryRun = string.Equals(val, "true", StringComparison.OrdinalIgnoreCase); break;
                    case "range": ParseRange(val, out opt.RangeMin, out opt.RangeMax); break; // e.g. range:0-37
                }
                continue;
            }

            var bare = t.Trim().ToLower();
            if (bare == "perchar" || bare == "global") opt.Mode = bare;
        }

        return opt;
    }

    private static void ParseRange(string text, out int min, out int max)
    {
        min = MinIndexDefault;
        max = MaxIndexDefault;
        try
        {
            // Every 'c' is removed after lowercasing, so "C3-C10" becomes "3-10", giving min 3 and
            // max 10. Reversed input such as "10-3" is swapped to the same range. A leading minus
            // such as "-2-5" splits into three parts, so the defaults stay.
            var s = text.Trim().ToLower().Replace("c", "");
            var parts = s.Split(new[] { '-' }, StringSplitOptions.None);
            if (parts.Length == 2 && int.TryParse(parts[0], out int a) && int.TryParse(parts[1], out int b))
            {
                min = Math.Min(a, b);
                max = Math.Max(a, b);
            }
        }
        catch { /* ignore invalid */ }
    }

    private static List<int> BuildIndices(int min, int max)
    {
        var list = new List<int>();
        for (int i = min; i <= max; i++) list.Add(i);
        return list;
    }

    /* ===================== Helpers ===================== */

    /// <summary>Cn_配置される場所(CSV) から個別にランダム。NoRepeat で「前日の場所」を除外。</summary>
    private static void RunPerCharacter(AdvEngine engine, List<int> indices, Options opt)
    {
        foreach (var i in indices)
        {
            var csv = GetString(engine, $"C{i}_配置される場所");
            var candidates = ParseCsvInt(csv);

            if (candidates.Count == 0)
            {
                Debug.Log($"[CharacterNewDay] C{i} perchar: no candidates (skipped)");
                continue;
            }

            // This is -1 when the current location cannot be read as an int, and a negative value
            // turns off the norepeat exclusion below.
            int prev = GetIntOr(engine, $"C{i}_現在の場所", -1);

            // With norepeat, only the value held in the current location before this update is
            // excluded. For example, candidates "2,5" with current 5 leave [2], so 2 is chosen.
            var filtered = (opt.NoRepeat && prev >= 0)
                ? candidates.Where(x => x != prev).ToList()
                : new List<int>(candidates);

            if (filtered.Count == 0)
            {
                // If the current location was the only candidate, e.g. "5" with current 5, the
                // exclusion is dropped and 5 is chosen again.
                filtered = candidates; // fallback: no alternative
                Debug.Log($"[CharacterNewDay] C{i} perchar: norepeat fallback (only prev available)");
            }

            int sel = filtered[UnityEngine.Random.Range(0, filtered.Count)];

            if (opt.DryRun)
            {
                Debug.Log($"[CharacterNewDay] DRYRUN C{i} perchar: candidates={string.Join(",", candidates)} prev={prev} -> selected={sel}");
                continue;
            }

            // 更新前：現在地を前日へ退避
            TrySetInt(engine, $"C{i}_前日の場所", prev);
            // 現在地を更新
            TrySetInt(engine, $"C{i}_現在の場所", sel);
        }
    }

    /// <summary>キャラ配置場所(CSV) のプールから、範囲内の各キャラへランダムに割り当て。</summary>
    private static void RunGlobal(AdvEngine engine, List<int> indices, Options opt)
    {
        var csv = GetString(engine, "キャラ配置場所");
        // The pool is read once and never consumed, so several characters can receive the same
        // location in one run.
        var pool = ParseCsvInt(csv).ToList();

        if (pool.Count == 0)
        {
            Debug.LogWarning("[CharacterNewDay] global: キャラ配置場所 が空/不正のためスキップ");
            return;
        }

        foreach (var i in indices)
        {
            int prev = GetIntOr(engine, $"C{i}_現在の場所", -1);

            var filtered = (opt.NoRepeat && prev >= 0) ? pool.Where(x => x != prev).ToList() : new List<int>(pool);
            // When norepeat removes the whole pool, e.g. pool "3" with current 3, the character
            // keeps 3 and that value is written to both parameters.
            int sel = filtered.Count > 0 ? filtered[UnityEngine.Random.Range(0, filtered.Count)] : prev;
            if (filtered.Count <= 0)
            {
                Debug.Log($"[CharacterNewDay] global norepeat fallback: C{i} only prev={prev} available (kept)");
            }

            if (opt.DryRun)
            {
                Debug.Log($"[CharacterNewDay] DRYRUN C{i} global: pool={string.Join(",", pool)} prev={prev} -> selected={sel}");
                continue;
            }

            TrySetInt(engine, $"C{i}_前日の場所", prev);
            TrySetInt(engine, $"C{i}_現在の場所", sel);
        }

        Debug.Log($"[CharacterNewDay] global done: pool={string.Join(",", pool)} targets={indices.Count} norepeat={opt.NoRepeat}");
    }

    private static List<int> ParseCsvInt(string csv)
    {
        var list = new List<int>();
        if (string.IsNullOrWhiteSpace(csv)) return list;

        foreach (var tkn in csv.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // Entries that are not integers are dropped without notice, so "1, x,3" gives [1, 3].
            // Null or blank input gives an empty list, which both runners treat as a skip.
            if (int.TryParse(tkn.Trim(), out int v)) list.Add(v);
        }
        return list;
    }

    private static string GetString(AdvEngine engine, string name)
    {
        try { return engine.Param.GetParameterString(name); }
        catch { return ""; }
    }

    private static int GetIntOr(AdvEngine engine, string name, int fallback)
    {
        try { return engine.Param.GetParameterInt(name); }
        catch { return fallback; }
    }

    private static void TrySetInt(AdvEngine engine, string name, int v)
    {
        engine.Param.TrySetParameter(name, v);
    }
}
