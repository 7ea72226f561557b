/*
 * Initializes the C0_ visitor slot in engine parameters from a SendMessage command; when Arg2 is
 * CountsUp it only assigns the next stay-order number. Initialization requires C0_ to be alive and
 * neither exiled nor vanished. It stamps the appearance and dates, applies an optional role from
 * Arg4 and option keywords from the comma list in Arg5, then decides demon or human from Arg2
 * (Human, Demon, or automatic using the Arg3 percent or a computed probability). Finally it sets
 * the four inspection-match flags and increments today's visitor count. Reads fall back to
 * defaults through try/catch, and writes go through TrySetParameter.
 */
using System.Collections.Generic;
using UnityEngine;
using Utage;

public static class VisitorSetupCommands
{
    /// <summary>
    /// Bounds the scan of C1 to C21 stay counters, which only runs when the next number is unset.
    /// </summary>
    private const int MaxCharacterId = 21;

    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        // --- 引数 ---
        string opName = command.ParseCellOptional<string>(AdvColumnName.Arg2, "Auto"); // Auto | Human | Demon | CountsUp

        // --- CountsUp 独立オペレーション ---
        if (!string.IsNullOrEmpty(opName) && opName.Trim().ToLower() == "countsup")
        {
            DoCountsUp(engine);
            return; // カウンターだけ更新して終了
        }

        string arg3   = command.ParseCellOptional<string>(AdvColumnName.Arg3, null);
        string arg4   = command.ParseCellOptional<string>(AdvColumnName.Arg4, null);
        string csv    = command.ParseCellOptional<string>(AdvColumnName.Arg5, "");

        // --- ここから Visitor 初期化 ---
        VisitorOptions opt = ParseOptions(csv);

        // 生存フラグが立っていない／追放・失踪済みならスキップ
        if (!IsAlive(engine, "C0_生存フラグ") || GetBool(engine, "C0_追放済みフラグ") || GetBool(engine, "C0_失踪済みフラグ"))
        {
            Debug.LogWarning("[Visitor] C0_ が退場扱いのため Visitor 初期化をスキップします");
            return;
        }

        // 登場・日付スタンプ
        engine.Param.TrySetParameter("C0_登場済みフラグ", true);

        int today = SafeGetInt(engine, "現在日", 0);
        // The first-appearance day is written only while it is 0 or less, so later visits keep the
        // original day.
        if (SafeGetInt(engine, "C0_初登場日", 0) <= 0)
            engine.Param.TrySetParameter("C0_初登場日", today);

        engine.Param.TrySetParameter("C0_最終会話日", today);

        // 役割設定
        if (!string.IsNullOrEmpty(arg4))
        {
            // Uses the parameter's value when Arg4 names one, otherwise the Arg4 text itself.
            string role = ResolveString(engine, arg4, arg4);
            engine.Param.TrySetParameter("C0_役割", role);
        }

        // フラグ類の設定
        if (opt.SetBan)        engine.Param.TrySetParameter("C0_来訪禁止フラグ", true);
        if (opt.ClearBan)      engine.Param.TrySetParameter("C0_来訪禁止フラグ", false);
        if (opt.ResetKensa)
        {
            engine.Param.TrySetParameter("C0_検査1_実行済み", false);
            engine.Param.TrySetParameter("C0_検査2_実行済み", false);
            engine.Param.TrySetParameter("C0_検査3_実行済み", false);
            engine.Param.TrySetParameter("C0_検査4_実行済み", false);
        }
        if (opt.ResetTodayTalk)
            engine.Param.TrySetParameter("C0_本日会話済み", false);

        // 人外判定
        bool isDemon;
        // Any word other than human or demon, unknown ones included, takes the Auto branch.
        switch ((opName ?? "Auto").Trim().ToLower())
        {
            case "human":  isDemon = false; break;
            case "demon":  isDemon = true;  break;
            default:
                // Auto
                // Arg3 が来ていれば「そのパーセント」を採用（明示指定優先）
                int prob = ResolveInt(engine, arg3, -1);
                if (prob < 0)
                {
                    // 未指定: ゲーム側の基礎確率・外圧補正・（任意）保証日数で算出
                    bool useProof = opt.ClampProof && !opt.NoProof;
                    prob = CalcAutoProbability(engine, useProof);
                }
                prob = Mathf.Clamp(prob, 0, 100);

                // The int draw is 0 to 99, so prob 30 hits 30 of 100 values; 0 never makes a demon
                // and 100 always does.
                isDemon = UnityEngine.Random.Range(0, 100) < prob;
                break;
        }

        // 来訪判定結果
        engine.Param.TrySetParameter("C0_人外フラグ", isDemon);
        // The mimic flag is set to the same value as the demon flag.
        engine.Param.TrySetParameter("C0_擬態中フラグ", isDemon);

        // 検査該当
        if (isDemon)
        {
            engine.Param.TrySetParameter("C0_検査1_該当", true);
            engine.Param.TrySetParameter("C0_検査2_該当", true);
            engine.Param.TrySetParameter("C0_検査3_該当", true);
            engine.Param.TrySetParameter("C0_検査4_該当", true);
        }
        else
        {
            engine.Param.TrySetParameter("C0_検査1_該当", false);
            engine.Param.TrySetParameter("C0_検査2_該当", false);
            engine.Param.TrySetParameter("C0_検査3_該当", false);
            engine.Param.TrySetParameter("C0_検査4_該当", false);

            // 人間なら検査を 1〜2 箇所「該当」に付ける
            int give = Random.Range(1, 3); // 1 or 2
            var pool = new List<int> { 1, 2, 3, 4 };
            // Draws without replacement so one inspection cannot be picked twice; a human matches
            // one or two of four, while a demon matches all four.
            for (int i = 0; i < give && pool.Count > 0; i++)
            {
                int idx = Random.Range(0, pool.Count);
                int kensa = pool[idx];
                pool.RemoveAt(idx);
                engine.Param.TrySetParameter($"C0_検査{kensa}_該当", true);
            }
        }

        // Only a completed initialization increments the count; skipped visitors and CountsUp do
        // not.
        int cnt = SafeGetInt(engine, "本日来訪者数", 0);
        engine.Param.TrySetParameter("本日来訪者数", cnt + 1);

        Debug.Log($"[Visitor] 初期化完了: 人外={isDemon}, 本日来訪者数={cnt + 1}");
    }

    private static void DoCountsUp(AdvEngine engine)
    {
        // Example: with 宿泊順_次番号 missing or 0 and a highest C{id} counter of 4, C0_ gets 5 and the
        // next number becomes 6; if all counters are 0, C0_ gets 1.
        int next = SafeGetInt(engine, "宿泊順_次番号", 0);
        if (next <= 0)
        {
            int maxUsed = 0;
            for (int id = 1; id <= MaxCharacterId; id++)
            {
                string key = $"C{id}_宿泊順カウンター";
                int v = SafeGetInt(engine, key, 0);
                if (v > maxUsed) maxUsed = v;
            }
            next = (maxUsed == 0) ? 1 : (maxUsed + 1);
        }

        // C0 スロットへ転記＋次番号を進める
        engine.Param.TrySetParameter("C0_宿泊順カウンター", next);
        engine.Param.TrySetParameter("宿泊順_次番号", next + 1);

        Debug.Log($"[Visitor] CountsUp: C0_宿泊順カウンター = {next} / 宿泊順_次番号 = {next + 1}");
    }

    // --- 以下ユーティリティ ---

    private static VisitorOptions ParseOptions(string csv)
    {
        var o = new VisitorOptions();
        // Keywords are trimmed and lower-cased; unknown ones are ignored, and noproof also clears
        // an earlier clampproof.
        if (string.IsNullOrWhiteSpace(csv)) return o;

        foreach (var raw in csv.Split(','))
        {
            var k = raw.Trim().ToLower();
            switch (k)
            {
                case "setban":        o.SetBan = true; break;
                case "clearban":      o.ClearBan = true; break;
                case "resetkensa":    o.ResetKensa = true; break;
                case "resettodaytalk":o.ResetTodayTalk = true; break;
                case "clampproof":    o.ClampProof = true; break;
                case "noproof":       o.NoProof = true; o.ClampProof = false; break;
            }
        }
        return o;
    }

    /// <summary>
    /// A missing or non-bool parameter reads as false.
    /// </summary>
    private static bool IsAlive(AdvEngine engine, string name)
    {
        try { return engine.Param.GetParameterBoolean(name); } catch { return false; }
    }
    private static bool GetBool(AdvEngine engine, string name)
    {
        try { return engine.Param.GetParameterBoolean(name); } catch { return false; }
    }
    private static int SafeGetInt(AdvEngine engine, string name, int defVal)
    {
        try { return engine.Param.GetParameterInt(name); }
        catch { return defVal; }
    }

    /// <summary>
    /// トークン（数値リテラル or $変数名）を int に解決
    /// </summary>
    private static int ResolveInt(AdvEngine engine, string token, int defaultValue)
    {
        if (string.IsNullOrEmpty(token)) return defaultValue;

        // 1) 純粋な整数（リテラル）
        if (int.TryParse(token, out var lit)) return lit;

        // 2) 変数名（int → float → bool → string）
        try { return engine.Param.GetParameterInt(token); } catch {}
        try { return Mathf.FloorToInt(engine.Param.GetParameterFloat(token)); } catch {}
        try { return engine.Param.GetParameterBoolean(token) ? 1 : 0; } catch {}
        try { if (int.TryParse(engine.Param.GetParameterString(token), out var s)) return s; } catch {}

        return defaultValue;
    }

    private static string ResolveString(AdvEngine engine, string token, string defaultValue)
    {
        if (string.IsNullOrEmpty(token)) return defaultValue;
        // A token that is not a readable string parameter is returned unchanged as a literal.
        try { return engine.Param.GetParameterString(token); } catch { return token; }
    }

    /// <summary>
    /// 擬態の内部確率の自動計算（Arg3 未指定時のフォールバック）
    /// </summary>
    private static int CalcAutoProbability(AdvEngine engine, bool useProof)
    {
        // Missing parameters give a base of 10 and zero for the pressure stage, the per-stage step
        // and the proof days.
        int baseVal = SafeGetInt(engine, "擬態_基礎確率", 10);
        int stage   = SafeGetInt(engine, "外圧段階", 0);
        int perStep = SafeGetInt(engine, "擬態_外圧補正", 0);
        int proof   = SafeGetInt(engine, "擬態_保証日数", 0);

        // Example: base 10, stage 2 and step 5 give 20; with proof active and 3 proof days it
        // becomes 23, and the result is clamped to 0 to 100.
        int prob = baseVal + (stage * perStep);
        if (useProof && proof > 0) prob += Mathf.Clamp(proof, 0, 100);

        return Mathf.Clamp(prob, 0, 100);
    }

    /// <summary>
    /// Every option defaults to false; only keywords found in the Arg5 list turn one on.
    /// </summary>
    private struct VisitorOptions
    {
        public bool SetBan;
        public bool ClearBan;
        public bool ResetKensa;
        public bool ResetTodayTalk;
        public bool ClampProof;
        public bool NoProof;
    }
}
