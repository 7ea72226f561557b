/*
 * Decides whether staying non-humans make staying humans disappear, and records the outcome in
 * Utage parameters. Handle parses options from the SendMessage arguments. It ends with the
 * not-occurred outcome when no non-human is staying, when no human candidate exists or when the
 * chance roll fails. Otherwise it shuffles the candidates, takes up to max of them, marks each one
 * missing and out of the inn unless dryrun is set, and writes the joined names, the count and the
 * occurred flags. A reflective CharacterList refresh runs last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utage;
using UnityEngine;
using System.Reflection;

/// <summary>
/// 人外による人間の失踪処理：
/// - 攻撃未発生（bool）を明示的に初期化・更新
/// - 宿泊中の人外が0なら即終了（未発生）
/// - 候補が無い場合も未発生を必ずセット
/// - 任意引数は max / chance / dryrun
/// CSV側では [SendMessage] コマンド NoHumanAttack を使用（name 不要）
/// 例: NoHumanAttack,max:2,chance:100,dryrun:false
/// </summary>
public static class NoHumanAttackCommands
{
    private const int MinIndex = 1;
    private const int MaxIndex = 50;

    /// <summary>
    /// Both arguments must be non-null; otherwise an error is logged and no parameter is touched.
    /// </summary>
    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        if (engine == null)
        {
            UnityEngine.Debug.LogError("[NoHumanAttack] Engine is null");
            return;
        }
        if (command == null)
        {
            UnityEngine.Debug.LogError("[NoHumanAttack] Command is null");
            return;
        }

        // 引数（Arg2～Arg6）を収集
        List<string> tokens = CollectArgs(command);

        // オプション解析（既定値）
        Options opt = ParseOptions(engine, tokens);
        // 宿泊中の人外が0人なら未発生で終了
        int staying = CountStaying(engine, includeYoukai: true, includeHuman: false);
        // Only staying non-humans are counted here. Every not-occurred exit writes the same four
        // parameters, so the scenario never sees a name or count left from an earlier run.
        if (staying <= 0)
        {
            // 未発生フラグを明示
            SetBool(engine, "攻撃未発生フラグ", true);
            SetBool(engine, "攻撃発生フラグ", false);
            SetString(engine, "失踪者の名前", "");
            SetInt(engine, "失踪者人数", 0);
            UnityEngine.Debug.Log("[NoHumanAttack] 宿内に人外がいないため、攻撃は発生しませんでした。");
            return;
        }

        // 候補抽出
        var candidates = new List<int>();
        for (int i = MinIndex; i <= MaxIndex; i++)
        {
            // Unreadable stay, non-human or alive flags read as false, so a character with no
            // alive flag is never a candidate.
            bool isStaying = GetBoolSafe(engine, $"C{i}_宿泊中フラグ", false);
            bool youkai = GetBoolSafe(engine, $"C{i}_人外フラグ", false);
            bool alive = GetBoolSafe(engine, $"C{i}_生存フラグ", false);

            // 任意：保護対象フラグ / 追加保護対象フラグ が立っていれば対象外
            bool matchProtect = GetBoolIfExists(engine, $"C{i}_保護対象フラグ");
            bool matchExtra = GetBoolIfExists(engine, $"C{i}_追加保護対象フラグ");

            // A candidate must be staying, human, alive and not flagged by either optional
            // protection key; an absent protection key reads as false.
            if (isStaying && !youkai && alive && !matchProtect && !matchExtra)
                candidates.Add(i);
        }

        if (candidates.Count == 0)
        {
            // 未発生として初期化
            SetBool(engine, "攻撃未発生フラグ", true);
            SetBool(engine, "攻撃発生フラグ", false);
            SetString(engine, "失踪者の名前", "");
            SetInt(engine, "失踪者人数", 0);
            UnityEngine.Debug.Log("[NoHumanAttack] 対象候補（人間・宿泊中・生存・非保護）がいないため、攻撃は発生しませんでした。");
            return;
        }

        // 確率判定
        int chance = Mathf.Clamp(opt.Chance, 0, 100);
        // The integer Random.Range excludes its upper bound, so roll is 0 to 99 and the attack
        // happens only when roll is below chance: chance 30 passes for rolls 0 to 29, and chance
        // 100 always passes.
        int roll = UnityEngine.Random.Range(0, 100);
        UnityEngine.Debug.Log($"[NoHumanAttack] chance={chance}, roll={roll}");
        if (roll >= chance)
        {
            // 未発生を明示
            SetBool(engine, "攻撃未発生フラグ", true);
            SetBool(engine, "攻撃発生フラグ", false);
            SetString(engine, "失踪者の名前", "");
            SetInt(engine, "失踪者人数", 0);
            UnityEngine.Debug.Log("[NoHumanAttack] 確率判定により、攻撃は未発生。");
            return;
        }

        // ここから本処理
        int max = Mathf.Max(1, opt.Max);
        // Shuffling and then taking from the front gives every candidate the same chance. Example:
        // [2,5,9] shuffled to [9,2,5] with max 2 picks C9 and C2; max 5 with three candidates
        // takes all three.
        Shuffle(candidates);

        var chosen = candidates.Take(Mathf.Min(max, candidates.Count)).ToList();
        var chosenNames = new List<string>();

        foreach (var cid in chosen)
        {
            string c = $"C{cid}";
            string nameKey = $"C{cid}_名前";
            string name = GetStringSafe(engine, nameKey, "");
            // An empty or unreadable name falls back to the key prefix, such as C7.
            if (string.IsNullOrEmpty(name)) name = c;

            chosenNames.Add(name);

            // Dry run skips only the per-character writes and the count decrement; the names,
            // count and occurred flags below are still written as in a real run.
            if (!opt.DryRun)
            {
                // フラグ確定
                SetBool(engine, $"C{cid}_失踪済みフラグ", true);
                SetBool(engine, $"C{cid}_宿泊中フラグ", false);
                SetInt(engine, $"C{cid}_部屋番号", 0);

                // 人間の宿泊人数を減算（0未満にはしない）
                AddIntClampedNonNegative(engine, "宿泊人数_人間", -1);
            }
        }

        string names = string.Join("、", chosenNames);
        SetString(engine, "失踪者の名前", names);
        SetInt(engine, "失踪者人数", chosen.Count);

        // 明示フラグ
        SetBool(engine, "攻撃未発生フラグ", false);
        SetBool(engine, "攻撃発生フラグ", true);

        if (opt.DryRun)
            UnityEngine.Debug.Log($"[NoHumanAttack][DRYRUN] 失踪対象: {names}（{chosen.Count}名）");
        else
            UnityEngine.Debug.Log($"[NoHumanAttack] 失踪処理完了: {names}（{chosen.Count}名）");

        // CharacterList のインスタンス再評価
        try
        {
            // Type.GetType with a bare name searches only the calling assembly and the core
            // library. If the type or a public RefreshAllInstances(bool) is not found, nothing is
            // called or logged. Any exception is only logged as a warning, after all parameters
            // are already written.
            var t = Type.GetType("CharacterList") ?? Type.GetType("TS.CharacterList");
            if (t != null)
            {
                var mi = t.GetMethod("RefreshAllInstances", new[] { typeof(bool) });
                if (mi != null)
                {
                    mi.Invoke(null, new object[] { true });
                    UnityEngine.Debug.Log("[NoHumanAttack] CharacterList.RefreshAllInstances(true) を呼び出しました。");
                }
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("[NoHumanAttack] CharacterList.RefreshAllInstances の呼び出しに失敗: " + e.Message);
        }
    }

    // ========================= util1 =========================

    private static List<string> CollectArgs(AdvCommandSendMessage cmd)
    {
        // Arg2～Arg6 を結合
        List<string> list = new List<string>();
        // Argument 1 is not read. Joining and then splitting lets one cell hold several options:
        // Arg2 "max:2 chance:50" with Arg3 "dryrun:true" gives three tokens. Half-width spaces,
        // full-width spaces and tabs all separate tokens.
        for (int i = 2; i <= 6; i++)
        {
            string s = AdvCommandSendMessageExtensions_NoHumanAttack.TryGetArgToString(cmd, i);
            if (!string.IsNullOrEmpty(s)) list.Add(s);
        }
        // 結合後、空白（全角含む）・タブで分割
        return string.Join(" ", list)
                     .Split(new[] { ' ', '　', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                     .ToList();
    }

    private struct Options
    {
        public string Mode;   // 互換維持（random のみ）
        public int Max;       // 最大発生人数
        public int Chance;    // 発生確率（0-100）
        public bool DryRun;   // 実データ更新しない
    }

    /// <summary>
    /// トークンを解析してオプションを作る：
    /// - mode:random（無視OK）
    /// - max:数値
    /// - chance:数値 or Parameter名
    /// - dryrun:true/false
    /// </summary>
    private static Options ParseOptions(AdvEngine engine, List<string> tokens)
    {
        var o = new Options
        {
            Mode = "random",
            Max = 1,
            Chance = 100,
            DryRun = false
        };

        // Prefixes are matched ignoring case; unrecognised tokens are ignored, and a later token
        // for the same option overrides an earlier one.
        foreach (var t in tokens)
        {
            if (t.Equals("random", StringComparison.OrdinalIgnoreCase))
            {
                o.Mode = "random";
                continue;
            }
            if (t.StartsWith("max:", StringComparison.OrdinalIgnoreCase))
            {
                // A non-numeric max keeps the previous value, and values below 1 become 1, so
                // max:0 still allows one victim.
                if (int.TryParse(t.Substring(4), out var v)) o.Max = Mathf.Max(1, v);
                continue;
            }
            if (t.StartsWith("chance:", StringComparison.OrdinalIgnoreCase))
            {
                string val = t.Substring(7);
                // Non-numeric text is taken as the name of an integer parameter, so chance:X reads
                // parameter X, or 100 if it cannot be read; either result is clamped, so
                // chance:150 becomes 100.
                if (int.TryParse(val, out var v2))
                    o.Chance = Mathf.Clamp(v2, 0, 100);
                else
                {
                    // Parameter名として読む
                    int v3 = GetIntSafe(engine, val, defaultValue: 100);
                    o.Chance = Mathf.Clamp(v3, 0, 100);
                }
                continue;
            }
            if (t.StartsWith("dryrun:", StringComparison.OrdinalIgnoreCase))
            {
                if (bool.TryParse(t.Substring(7), out var b)) o.DryRun = b;
                continue;
            }
        }
        return o;
    }

    /// <summary>
    /// Counts characters whose stay flag is true, adding non-humans when includeYoukai is set and
    /// humans when includeHuman is set.
    /// </summary>
    private static int CountStaying(AdvEngine engine, bool includeYoukai, bool includeHuman)
    {
        int c = 0;
        for (int n = MinIndex; n <= MaxIndex; n++)
        {
            bool staying = GetBoolSafe(engine, $"C{n}_宿泊中フラグ", false);
            if (!staying) continue;
            bool youkai = GetBoolSafe(engine, $"C{n}_人外フラグ", false);
            if (youkai && includeYoukai) c++;
            if (!youkai && includeHuman) c++;
        }
        return c;
    }

    private static void Shuffle<T>(System.Collections.Generic.IList<T> list)
    {
        // Fisher-Yates shuffle: walking down from the last index, each slot swaps with a random
        // index from 0 to i inclusive.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int r = UnityEngine.Random.Range(0, i + 1);
            (list[i], list[r]) = (list[r], list[i]);
        }
    }

    // ========================= param helpers =========================

    // 未定義はデフォルト扱い（警告ログを出しません）
    private static bool GetBoolSafe(AdvEngine engine, string key, bool defaultValue = false)
    {
        // When the typed read throws, the key is retried as text parsed by bool.TryParse, so a
        // parameter holding "True" reads as true; anything else gives the default.
        try
        {
            // TryGetParameterBooleanチック：存在しなければ例外→デフォルト
            return engine.Param.GetParameterBoolean(key);
        }
        catch
        {
            // 文字列で保持している場合との互換もサポート
            try
            {
                string s = engine.Param.GetParameterString(key);
                if (!string.IsNullOrEmpty(s) && bool.TryParse(s, out var b)) return b;
            }
            catch { }
            return defaultValue;
        }
    }

    // 任意キーの有無確認用（ログを出さず静かに判定）
    private static bool GetBoolIfExists(AdvEngine engine, string key)
    {
        try
        {
            return engine.Param.GetParameterBoolean(key);
        }
        catch
        {
            // 文字列も許容
            try
            {
                string s = engine.Param.GetParameterString(key);
                if (!string.IsNullOrEmpty(s) && bool.TryParse(s, out var b)) return b;
            }
            catch { }
            return false;
        }
    }

    private static int GetIntSafe(AdvEngine engine, string key, int defaultValue = 0)
    {
        try
        {
            // Falls back to text parsed as an integer, so "80" gives 80, before returning the
            // default.
            return engine.Param.GetParameterInt(key);
        }
        catch
        {
            try
            {
                string s = engine.Param.GetParameterString(key);
                if (!string.IsNullOrEmpty(s) && int.TryParse(s, out var v)) return v;
            }
            catch { }
            return defaultValue;
        }
    }

    private static string GetStringSafe(AdvEngine engine, string key, string defaultValue = "")
    {
        try
        {
            return engine.Param.GetParameterString(key);
        }
        catch
        {
            return defaultValue;
        }
    }

    private static void SetBool(AdvEngine engine, string key, bool value)
    {
        // 型揺れにも配慮：bool→string の二段構え。
        try { engine.Param.SetParameterBoolean(key, value); }
        catch
        {
            try { engine.Param.SetParameterString(key, value.ToString()); }
            catch { UnityEngine.Debug.LogWarning($"[NoHumanAttack] Bool Param '{key}' の設定に失敗"); }
        }
    }

    private static void SetInt(AdvEngine engine, string key, int value)
    {
        try { engine.Param.TrySetParameter(key, value); }
        catch { try { engine.Param.SetParameterString(key, value.ToString()); } catch { UnityEngine.Debug.LogWarning($"[NoHumanAttack] Int Param '{key}' の設定に失敗"); } }
    }

    private static void AddIntClampedNonNegative(AdvEngine engine, string key, int delta)
    {
        try
        {
            int cur = engine.Param.GetParameterInt(key);
            // Floored at zero: current 3 with delta -1 gives 2, and current 0 stays 0. A missing
            // or non-integer parameter is left unchanged, with a warning.
            int next = Math.Max(0, cur + delta);
            engine.Param.TrySetParameter(key, next);
        }
        catch
        {
            UnityEngine.Debug.LogWarning($"[NoHumanAttack] Int Param '{key}' が見つからない/型不一致のため加算スキップ");
        }
    }

    private static void SetString(AdvEngine engine, string key, string value)
    {
        try { engine.Param.SetParameterString(key, value); }
        catch { UnityEngine.Debug.LogWarning($"[NoHumanAttack] String Param '{key}' の設定に失敗"); }
    }
}

/// <summary>
/// Utage.AdvCommandSendMessage の拡張メソッド（Extension methods）。
/// - TryGetArgToString(command, index): index は 1～6（Arg1～Arg6）
/// </summary>
internal static class AdvCommandSendMessageExtensions_NoHumanAttack
{
    /// <summary>
    /// Reads the public property named Arg{index} by reflection and returns it only if it is a
    /// non-null string. An index outside 1 to 6, a missing property or any exception gives null,
    /// which CollectArgs drops.
    /// </summary>
    public static string TryGetArgToString(this AdvCommandSendMessage cmd, int index)
    {
        // Arg1~ArgN をリフレクションで参照
        try
        {
            if (index < 1 || index > 6) return null;

            var p = cmd.GetType().GetProperty($"Arg{index}");
            if (p != null)
            {
                var v = p.GetValue(cmd, null) as string;
                if (v != null) return v;
            }
        }
        catch { }

        return null;
    }
}
