/*
 * Records, per stage ID, the total money spent to clear that stage, where -1 marks a cheat clear
 * and 0 a zero-cost clear. Two parallel integer lists are the serialized form and a dictionary is
 * the working copy. Init or a lazy rebuild fills the dictionary from the lists, and Flush writes
 * it back. Setting an amount changes only the dictionary until the next Flush, while removals and
 * clears flush at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalreTor.Save
{
    [Serializable]
    public class StageSpentMoneySave : ISave
    {
        [SerializeField] private List<int> stageIds = new List<int>();
        [SerializeField] private List<int> spentAmounts = new List<int>();

        private Dictionary<int, int> stageSpentMoney = new Dictionary<int, int>();

        /// <summary>
        /// Rebuilds the dictionary from the paired lists. A repeated stage ID keeps its later
        /// amount, and entries past the end of the shorter list are dropped.
        /// </summary>
        public void Init()
        {
            Debug.Log("=== StageSpentMoneySave.Init() 開始 ===");
            Debug.Log($"stageIds.Count: {stageIds.Count}, spentAmounts.Count: {spentAmounts.Count}");
            
            stageSpentMoney.Clear();
            
            for (int i = 0; i < stageIds.Count && i < spentAmounts.Count; i++)
            {
                stageSpentMoney[stageIds[i]] = spentAmounts[i];
                Debug.Log($"復元: ステージID {stageIds[i]} -> 費やした総額 {spentAmounts[i]}");
            }
            
            Debug.Log($"復元完了: Dictionary.Count = {stageSpentMoney.Count}");
            Debug.Log("=== StageSpentMoneySave.Init() 完了 ===");
        }

        /// <summary>
        /// Rewrites both lists from the dictionary in one pass, so index i in each list always
        /// refers to the same stage.
        /// </summary>
        public void Flush()
        {
            Debug.Log("=== StageSpentMoneySave.Flush() 開始 ===");
            Debug.Log($"Dictionary.Count: {stageSpentMoney.Count}");
            
            stageIds.Clear();
            spentAmounts.Clear();
            
            foreach (var kvp in stageSpentMoney)
            {
                stageIds.Add(kvp.Key);
                spentAmounts.Add(kvp.Value);
                Debug.Log($"保存: ステージID {kvp.Key} -> 費やした総額 {kvp.Value}");
            }
            
            Debug.Log($"保存完了: stageIds.Count = {stageIds.Count}, spentAmounts.Count = {spentAmounts.Count}");
            Debug.Log("=== StageSpentMoneySave.Flush() 完了 ===");
        }

        /// <summary>
        /// Overwrites any earlier amount without comparing, so keeping only improvements needs
        /// IsNewRecordBetter checked first, and the lists change only on the next Flush.
        /// </summary>
        public void SetStageSpentMoney(int stageId, int spentAmount)
        {
            Debug.Log($"=== SetStageSpentMoney(ステージID: {stageId}, 費やした総額: {spentAmount}) ===");
            
            bool hadExisting = stageSpentMoney.ContainsKey(stageId);
            // -999 only fills the log line when no record exists.
            int oldValue = hadExisting ? stageSpentMoney[stageId] : -999;
            
            Debug.Log($"設定前: 記録有無={hadExisting}, 値={oldValue}");
            
            stageSpentMoney[stageId] = spentAmount;
            
            // 確認
            int newValue = stageSpentMoney[stageId];
            Debug.Log($"設定後の値: {newValue}");
            Debug.Log($"Dictionary全体のエントリ数: {stageSpentMoney.Count}");
        }

        public int GetStageSpentMoney(int stageId)
        {
            Debug.Log($"=== GetStageSpentMoney(ステージID: {stageId}) ===");
            
            // An empty dictionary beside non-empty lists means the lists were loaded without Init,
            // so the dictionary is rebuilt before it is read.
            if (stageSpentMoney.Count == 0 && stageIds.Count > 0)
            {
                Debug.Log("Dictionary が空でList にデータがあります。強制初期化を実行...");
                ForceInit();
            }
            
            Debug.Log($"Dictionary全体のエントリ数: {stageSpentMoney.Count}");
            bool exists = stageSpentMoney.TryGetValue(stageId, out int value);
            Debug.Log($"エントリ存在: {exists}, 値: {value}");
            
            // Missing stages return -999, which is distinct from -1 for a cheat clear and 0 for a
            // zero-cost clear.
            int result = exists ? value : -999;
            Debug.Log($"戻り値: {result}");
            
            return result;
        }

        // 実際のデータ復元を実行するメソッド
        private void ForceInit()
        {
            Debug.Log("=== ForceInit() 開始 ===");
            Debug.Log($"強制初期化前 - stageIds.Count: {stageIds.Count}, spentAmounts.Count: {spentAmounts.Count}");
            
            stageSpentMoney.Clear();
            
            // Uses the same pairing as Init: it stops at the shorter list, and later duplicates
            // overwrite earlier ones.
            for (int i = 0; i < stageIds.Count && i < spentAmounts.Count; i++)
            {
                stageSpentMoney[stageIds[i]] = spentAmounts[i];
                Debug.Log($"強制復元: ステージID {stageIds[i]} -> 費やした総額 {spentAmounts[i]}");
            }
            
            Debug.Log($"強制初期化完了: Dictionary.Count = {stageSpentMoney.Count}");
            Debug.Log("=== ForceInit() 完了 ===");
        }

        public bool HasRecord(int stageId)
        {
            // Runs the same lazy rebuild as GetStageSpentMoney, so IsCheatClear,
            // GetStageClearStatus and IsNewRecordBetter also read restored data.
            if (stageSpentMoney.Count == 0 && stageIds.Count > 0)
            {
                ForceInit();
            }
            
            return stageSpentMoney.ContainsKey(stageId);
        }

        public bool IsCheatClear(int stageId)
        {
            if (!HasRecord(stageId)) return false;
            return stageSpentMoney[stageId] == -1;
        }

        public StageClearStatus GetStageClearStatus(int stageId)
        {
            if (!HasRecord(stageId)) return StageClearStatus.NoData;
            
            int spent = stageSpentMoney[stageId];
            
            // Maps the stored amount: -1 gives CheatClear, 0 gives ZeroCostClear and 250 gives
            // NormalClear, while any other negative such as -5 falls through to NoData even though
            // a record exists.
            if (spent == -1)
                return StageClearStatus.CheatClear;
            else if (spent == 0)
                return StageClearStatus.ZeroCostClear;
            else if (spent > 0)
                return StageClearStatus.NormalClear;
            else
                return StageClearStatus.NoData;
        }

        /// <summary>
        /// Decides whether newSpentMoney should replace the stored record, with lower spending
        /// ranked better and cheat clears ranked lowest.
        /// </summary>
        public bool IsNewRecordBetter(int stageId, int newSpentMoney)
        {
            Debug.Log($"=== IsNewRecordBetter(ステージ: {stageId}, 新記録: {newSpentMoney}) ===");
            
            // 新規の場合は常に記録
            if (!HasRecord(stageId))
            {
                Debug.Log("記録判定: 記録なし → 常に記録");
                return true;
            }
            
            // For example, stored 500 with new 300 gives true and new 500 gives false, since ties
            // lose. Stored 500 with new -1 gives false, and stored -1 with new 800 gives true.
            int oldSpentMoney = stageSpentMoney[stageId];
            Debug.Log($"記録判定: 前回={oldSpentMoney}, 新規={newSpentMoney}");
            
            // 新規がチートクリア（-1）の場合、既存の記録があれば例外的に記録しない
            if (newSpentMoney == -1)
            {
                Debug.Log("記録判定: 新規チートクリア（既存記録あり） → 記録しない");
                return false;
            }
            
            // 既存がチートクリア（-1）で、新規がチートクリア以外の場合は常に記録
            if (oldSpentMoney == -1)
            {
                Debug.Log("記録判定: チートクリア→通常クリア → 常に記録");
                return true;
            }
            
            // 通常のクリア同士の場合：費やした総額が少ないほど優秀
            var isBetter = newSpentMoney < oldSpentMoney;
            Debug.Log($"記録判定: {(isBetter ? "改善" : "悪化")} ({oldSpentMoney} → {newSpentMoney})");
            return isBetter;
        }

        public int GetTotalSpentMoneyAllStages()
        {
            // Sums only positive amounts, so amounts of 300, -1 and 0 total 300, and it reads the
            // dictionary as it stands, with no lazy rebuild.
            int total = 0;
            foreach (var spent in stageSpentMoney.Values)
            {
                if (spent > 0) // チートクリアとクリアしていない場合は除外
                    total += spent;
            }
            return total;
        }

        /// <summary>
        /// Returns a new list of (stage ID, amount) pairs in dictionary order, also without the
        /// lazy rebuild, so changing the list leaves the records untouched.
        /// </summary>
        public List<(int, int)> GetAllStageSpentMoney()
        {
            var result = new List<(int, int)>();
            foreach (var kvp in stageSpentMoney)
            {
                result.Add((kvp.Key, kvp.Value));
            }
            return result;
        }

        public void RemoveStageRecord(int stageId)
        {
            // The saved lists follow at once, so the lazy rebuild cannot bring the record back.
            stageSpentMoney.Remove(stageId);
            Flush();
        }

        public void ClearAllRecords()
        {
            // Flushing right after this leaves both lists empty, so no lazy rebuild can refill the
            // dictionary.
            stageSpentMoney.Clear();
            Flush();
        }
    }
}
