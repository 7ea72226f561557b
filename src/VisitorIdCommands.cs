/*
 * Picks a random visitor id from an active range and an extra range, both given in Arg2 to Arg5 as
 * literals or parameter names, and writes it to 現在キャラID and 直近来訪キャラID. Each id in a range passes
 * through flag checks on its C{id}_ parameters. When the previous visitor has the male flag set
 * and the active pool is non-empty, the extra pool is dropped. When no candidate remains, 現在キャラID
 * becomes -1 and 直近来訪キャラID is left unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Utage;

// 引数（CSV / SendMessage）
// Call, SetVisitId, $現在キャラ最小ID, $現在キャラ最大ID, $予備キャラ最小ID, $予備キャラ最大ID

// 出力（変数）
// $現在キャラID, $直近来訪キャラID

public static class VisitorIdCommands
{
    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        // 引数を文字列でそのまま受ける（リテラル/変数どちらでもOK）
        string minActiveToken = command.ParseCellOptional<string>(AdvColumnName.Arg2, null);
        string maxActiveToken = command.ParseCellOptional<string>(AdvColumnName.Arg3, null);
        string minExtraToken  = command.ParseCellOptional<string>(AdvColumnName.Arg4, null);
        string maxExtraToken  = command.ParseCellOptional<string>(AdvColumnName.Arg5, null);

        // Missing or unresolvable tokens become 0, which makes MakePool return an empty pool for
        // that range.
        int minActive = ResolveInt(engine, minActiveToken, 0);
        int maxActive = ResolveInt(engine, maxActiveToken, 0);
        int minExtra  = ResolveInt(engine, minExtraToken,  0);
        int maxExtra  = ResolveInt(engine, maxExtraToken,  0);

        var candActive = MakePool(engine, minActive, maxActive);
        var candExtra  = MakePool(engine, minExtra,  maxExtra);

        // ★性別フィルタ（最小コスト版）：直近来訪キャラが男性なら「予備」を無効化
        int prevComingId = 0;
        try { prevComingId = engine.Param.GetParameterInt("直近来訪キャラID"); } catch {}

        // The extra pool is only dropped when the active pool has someone left, so the draw never
        // becomes empty because of this filter.
        if (prevComingId > 0 && GetBool(engine, $"C{prevComingId}_性別_男性") && candActive.Count > 0)
        {
            candExtra.Clear(); // 予備プールを使わない
        }

        // Pools are concatenated; an id lying in both ranges appears twice and is drawn twice as
        // often.
        var candidates = new List<int>(candActive.Count + candExtra.Count);
        candidates.AddRange(candActive);
        candidates.AddRange(candExtra);

        if (candidates.Count == 0)
        {
            engine.Param.TrySetParameter("現在キャラID", -1);
            Debug.LogWarning("[VisitorId] 抽選候補が存在しません（全員禁止/宿泊/退場等）");
            return;
        }

        // The int overload excludes the upper bound, so the index covers 0 to Count-1 with equal
        // weight.
        int chosen = candidates[Random.Range(0, candidates.Count)];

        engine.Param.TrySetParameter("現在キャラID", chosen);
        engine.Param.TrySetParameter("直近来訪キャラID", chosen);

        Debug.Log($"[VisitorId] キャラ C{chosen} を来訪者に選定しました");
    }

    // ---- utils: トークン->int ----
    private static int ResolveInt(AdvEngine engine, string token, int defaultValue)
    {
        // After the literal check, each getter is tried in turn and the first that does not throw
        // wins; a float 2.7 gives 2 and a true bool gives 1.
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

    private static List<int> MakePool(AdvEngine engine, int min, int max)
    {
        var list = new List<int>();
        // Example: min 3 and max 5 check ids 3, 4 and 5; a zero or negative bound, or max below
        // min, gives an empty pool.
        if (min <= 0 || max <= 0 || max < min) return list;

        for (int id = min; id <= max; id++)
        {
            if (GetBool(engine, $"C{id}_来訪禁止フラグ"))        continue;
            if (GetBool(engine, $"C{id}_宿泊中フラグ"))          continue;
            // A missing survival flag reads as false and excludes the id, while a missing ban,
            // stay, exile or vanished flag reads as false and does not.
            if (!GetBool(engine, $"C{id}_生存フラグ"))           continue;
            if (GetBool(engine, $"C{id}_追放済みフラグ"))        continue;
            if (GetBool(engine, $"C{id}_失踪済みフラグ"))        continue;
            list.Add(id);
        }
        return list;
    }

    private static bool GetBool(AdvEngine engine, string name)
    {
        try { return engine.Param.GetParameterBoolean(name); } catch { return false; }
    }
}
