/*
 * Makes every staying character disappear at once, but only when someone is staying and none of
 * the staying characters is human. Handle counts staying humans and non-humans. It writes the
 * not-occurred flags and an empty name when nobody is staying, when any human is staying or when
 * the chance roll fails. Otherwise it marks each staying character missing and out of the inn,
 * lowers the staying non-human count and writes the label as the missing name. With dryrun set, it
 * only logs after passing the roll and writes nothing.
 */
using UnityEngine;
using Utage;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// NoHumanFullClear
/// 目的：
/// - 宿泊中の人間人数(A) と 宿泊中の人外人数(B) を数える
/// - 宿泊中に人間が1人もいない（A==0）ときだけ判定（第5章「棲処対応」用）
/// - 宿泊中の人外が1人以上いるとき（B>=1）に確率判定（chance:%）
/// - 宿泊中の人外 全員を失踪させる（DryRun対応）
/// - 発生時は「失踪者の名前」に label_fullclear を代入し、「攻撃未発生フラグ」を false にする
/// 使い方（CSV例）:
///
/// NoHumanFullClear,chance:100,label_fullclear:
/// 「ひとでなしが一人残らず立ち去りました」,dryrun:true
/// </summary>
public static class NoHumanFullClearCommands
{
    // 参加人数仕様（Cの人数より大きめの上限で走査）
    private const int MinIndex = 1;
    private const int MaxIndex = 50;

    /// <summary>
    /// CSVの [SendMessage] NoHumanFullClear から呼ばれるハンドラ
    /// </summary>
    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        if (engine == null) { Debug.LogError("[NoHumanFullClear] Engine is null"); return; }

        // オプション解析
        var opt = ParseOptions(CollectArgs(command));

        // ===== 1) 宿泊中の人間人数(A), 宿泊中の人外人数(B) をカウント =====
        int countHuman = 0;      // A
        int countYoukai = 0;     // B
        var stayingIndices = new List<int>(); // 宿泊中（人間+人外）

        // Every staying index is kept for the later clearing loop. A missing or unreadable flag
        // counts as false, so an unreadable non-human flag counts that character as human and
        // blocks the clear.
        for (int i = MinIndex; i <= MaxIndex; i++)
        {
            bool staying = GetBool(engine, $"C{i}_宿泊中フラグ");
            if (!staying) continue;

            stayingIndices.Add(i);
            bool youkai = GetBool(engine, $"C{i}_人外フラグ");
            if (youkai) countYoukai++; else countHuman++;
        }

        int lodgers = stayingIndices.Count; // = A + B

        // --- 未発生ケース：誰も宿泊していない/人間がいる/人外が0 はスキップ ---
        if (lodgers == 0)
        {
            SetBool(engine, "攻撃発生フラグ", false);
            SetBool(engine, "攻撃未発生フラグ", true);
            TrySetString(engine, "失踪者の名前", "");
            Debug.Log("[NoHumanFullClear] 未発生: lodgers=0");
            return;
        }

        // 第5章「棲処対応」用：人間が1人もいない（A=0）かつ 人外が1人以上（B>=1）
        if (countHuman != 0 || countYoukai < 1)
        {
            SetBool(engine, "攻撃発生フラグ", false);
            SetBool(engine, "攻撃未発生フラグ", true);
            TrySetString(engine, "失踪者の名前", "");
            Debug.Log($"[NoHumanFullClear] 未発生: human={countHuman}, youkai={countYoukai} (条件に非該当)");
            return;
        }

        // ===== 2) 確率判定 =====
        int chanceValue = ResolveChance(engine, opt);
        chanceValue = Mathf.Clamp(chanceValue, 0, 100);
        // roll is 0 to 99, so chance 100 always passes and 0 never does; with chance 60, a roll of
        // 60 or higher means no attack.
        int roll = UnityEngine.Random.Range(0, 100); // 0-99
        if (roll >= chanceValue)
        {
            SetBool(engine, "攻撃発生フラグ", false);
            SetBool(engine, "攻撃未発生フラグ", true);
            TrySetString(engine, "失踪者の名前", "");
            Debug.Log($"[NoHumanFullClear] 未発生: lodgers={lodgers}, human=0, youkai={countYoukai}, chance={chanceValue}%, roll={roll}");
            return;
        }

        // ===== 3) DryRun: 実データは動かさず「もし実行したら」だけログ =====
        if (opt.DryRun)
        {
            // Dry run returns before any write, so the occurred, not-occurred and name parameters
            // keep whatever values they already had.
            Debug.Log($"[NoHumanFullClear] DRYRUN: would clear all staying (N={lodgers}, human=0, youkai={countYoukai}), label={opt.LabelFullClear}");
            return;
        }

        // ===== 4) 実データ更新：宿泊中の全員を失踪へ =====
        foreach (var idx in stayingIndices)
        {
            // Every staying character is non-human at this point, because any staying human ended
            // the run earlier.
            SetBool(engine, $"C{idx}_失踪済みフラグ", true);
            SetBool(engine, $"C{idx}_宿泊中フラグ", false);
            SetInt(engine, $"C{idx}_部屋番号", 0);
        }

        // 宿泊中の人外人数(B)をゼロに近づけるため、人外カウントを B 分だけ減算（0未満にならないようガード）
        SafeDecrementInt(engine, "宿泊人数_人外", countYoukai);

        // 表記を label_fullclear に差し替え
        TrySetString(engine, "失踪者の名前", opt.LabelFullClear);

        SetBool(engine, "攻撃発生フラグ", true);
        SetBool(engine, "攻撃未発生フラグ", false);

        Debug.Log($"[NoHumanFullClear] 発生: lodgers={lodgers}(all youkai), chance={chanceValue}%, roll={roll}, label={opt.LabelFullClear}");
    }

    // ========== ヘルパー ==========

    private static List<string> CollectArgs(AdvCommandSendMessage command)
    {
        var list = new List<string>();
        // Utage標準：SendMessage は Arg1 に "NoHumanFullClear" が来る想定のためオプションは Arg2～
        string a2 = command.ParseCellOptional(AdvColumnName.Arg2, "");
        string a3 = command.ParseCellOptional(AdvColumnName.Arg3, "");
        string a4 = command.ParseCellOptional(AdvColumnName.Arg4, "");
        string a5 = command.ParseCellOptional(AdvColumnName.Arg5, "");
        string a6 = command.ParseCellOptional(AdvColumnName.Arg6, "");

        // Cells 2 to 6 are read with an empty default, blank cells are dropped, and the rest are
        // joined and split on spaces, tabs and line breaks; a full-width space is not a separator
        // here.
        string combined = string.Join(" ", new[] { a2, a3, a4, a5, a6 }.Where(s => !string.IsNullOrWhiteSpace(s)));
        if (!string.IsNullOrWhiteSpace(combined))
            list.AddRange(combined.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));

        return list;
    }

    private class Options
    {
        public bool DryRun = false;
        public string ChanceRaw = "100"; // "80" or "チャンス設定"
        public string LabelFullClear = "全員";
    }

    private static Options ParseOptions(List<string> tokens)
    {
        var opt = new Options();
        foreach (var t in tokens)
        {
            // Splitting at the first colon only keeps later colons in the value, so
            // label_fullclear:a:b gives a:b. Tokens without a colon are skipped, and keys are
            // lowercased, so Chance:50 also matches.
            var kv = t.Split(new[] { ':' }, 2);
            if (kv.Length != 2) continue;
            string key = kv[0].Trim().ToLower();
            string val = kv[1].Trim();

            switch (key)
            {
                case "chance":
                    opt.ChanceRaw = val;
                    break;
                case "label_fullclear":
                    opt.LabelFullClear = val;
                    break;
                case "dryrun":
                    // Only the word true, in any case, turns dry run on; any other value turns it
                    // off, even after an earlier dryrun:true.
                    opt.DryRun = string.Equals(val, "true", StringComparison.OrdinalIgnoreCase);
                    break;
            }
        }
        return opt;
    }

    /// <summary>
    /// chanceは確率(0-100)。数値ならそのまま、数値でなければParam名参照（Int）。
    /// Param未定義なら100%扱い。
    /// </summary>
    private static int ResolveChance(AdvEngine engine, Options opt)
    {
        // A numeric value is returned unclamped, and Handle clamps it. Otherwise the value names
        // an integer parameter, so chance:X reads X, and a failed read gives 100 with a warning.
        if (int.TryParse(opt.ChanceRaw, out int v)) return v;
        try { return engine.Param.GetParameterInt(opt.ChanceRaw); }
        catch { Debug.LogWarning($"[NoHumanFullClear] chance Param '{opt.ChanceRaw}' が見つからない/整数でないため 100% 扱いにします"); return 100; }
    }

    private static bool GetBool(AdvEngine engine, string name)
    {
        // Any read failure counts as false.
        try { return engine.Param.GetParameterBoolean(name); } catch { return false; }
    }

    private static void SetBool(AdvEngine engine, string name, bool v) => engine.Param.TrySetParameter(name, v);

    private static void SetInt(AdvEngine engine, string name, int v) => engine.Param.TrySetParameter(name, v);

    private static void TrySetString(AdvEngine engine, string name, string v) => engine.Param.TrySetParameter(name, v);

    // 例外をスローしない減算（型不一致や未存在時はスキップ）
    private static void SafeDecrementInt(AdvEngine engine, string name, int delta)
    {
        try
        {
            int cur = engine.Param.GetParameterInt(name);
            // Floored at zero: current 2 with delta 3 gives 0, and current 5 with delta 3 gives 2.
            int next = System.Math.Max(0, cur - delta);
            engine.Param.TrySetParameter(name, next);
        }
        catch
        {
            UnityEngine.Debug.LogWarning($"[NoHumanFullClear] Int Param '{name}' が見つからない/型不一致のため減算スキップ");
        }
    }
}
