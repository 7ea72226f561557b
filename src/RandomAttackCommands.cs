/*
 * Picks one character at random as the one taken away and records the choice in parameters. Handle
 * scans C1 to C60 for characters that are staying, not banished and not already missing. It marks
 * the pick as missing and no longer staying, and writes its number to 連行者ID, or -1 when there is
 * no candidate.
 */
using System.Collections.Generic;
using Utage;
using UnityEngine;

/// <summary>
/// シナリオ側の [SendMessage] コマンドからランダムに連行者を選ぶ処理。
/// - Class: RandomAttackCommands
/// - Method: Handle（engineとcommandを引数に）
/// 
/// 動作:
/// 1) Param名「C{n}_失踪済みフラグ」の値をもとに既に失踪済みかのチェック
/// 2) Param名「C{n}_追放済みフラグ」の値をもとに、追放済みかの確認
/// 3) Param名「C{n}_宿泊中フラグ」の値をもとに、宿泊中かどうかの確認
/// 
/// 4) 以上の条件を満たした場合候補リストに追加する
/// 5) 1-60 のうち満たした候補からランダムで1名選出
/// 6) 選出後に Param名「C{n}_失踪済みフラグ」に True、Param名「C{n}_宿泊中フラグ」に Falseを代入
/// 7) 選出した番号を「連行者ID」に代入（候補なしなら -1）
/// </summary>
public static class RandomAttackCommands
{
    private const int CharMin = 1;
    private const int CharMax = 60;

    public static void Handle(AdvEngine engine, AdvCommandSendMessage command)
    {
        if (engine == null)
        {
            UnityEngine.Debug.LogError("[RandomAttack] Engine is null.");
            return;
        }

        // 候補抽出
        var candidates = new List<int>();
        // Both bounds are inclusive, so 60 characters are checked.
        for (int i = CharMin; i <= CharMax; i++)
        {
            string keyStay = $"C{i}_宿泊中フラグ";
            string keyBan = $"C{i}_追放済みフラグ";
            string keyMissing = $"C{i}_失踪済みフラグ";

            // HasParameter の代わりに GetParameterBooleanSafe を使用
            bool isStaying = engine.Param.GetParameterBooleanSafe(keyStay, false);
            bool isBanished = engine.Param.GetParameterBooleanSafe(keyBan, false);
            bool isAlreadyMissing = engine.Param.GetParameterBooleanSafe(keyMissing, false);

            if (isStaying && !isBanished && !isAlreadyMissing)
                candidates.Add(i);
        }

        // With no candidate, 連行者ID becomes -1 and no character parameter changes.
        if (candidates.Count == 0)
        {
            UnityEngine.Debug.LogWarning("[RandomAttack] No candidate found for RandomAttack.");
            TrySetCommonId(engine, -1);
            return;
        }

        // ランダム決定
        int chosen = candidates[UnityEngine.Random.Range(0, candidates.Count)];

        // 失踪フラグと宿泊フラグを直接設定
        string missingKey = $"C{chosen}_失踪済みフラグ";
        string stayKey = $"C{chosen}_宿泊中フラグ";

        // The success results of these two writes are only logged; the ID below is written whether
        // or not they succeed.
        bool missingSet = engine.Param.TrySetParameter(missingKey, true);
        bool stayCleared = engine.Param.TrySetParameter(stayKey, false);

        TrySetCommonId(engine, chosen);
        UnityEngine.Debug.Log($"[RandomAttack] Selected C{chosen}. Set {missingKey}=true (success:{missingSet}), {stayKey}=false (success:{stayCleared}).");
    }

    private static void TrySetCommonId(AdvEngine engine, int id)
    {
        if (engine == null) return;

        // TrySetParameter is tried first. When it reports failure, SetParameterInt is attempted,
        // and an exception there is logged as an error and leaves the ID unwritten.
        bool assigned = engine.Param.TrySetParameter("連行者ID", id);
        if (!assigned)
        {
            try
            {
                engine.Param.SetParameterInt("連行者ID", id);
                assigned = true;
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError($"[RandomAttack] Failed to set common param '連行者ID' to {id}: {ex.Message}");
            }
        }

        if (assigned)
            UnityEngine.Debug.Log($"[RandomAttack] Wrote common param '連行者ID' = {id}");
    }
}
