/*
 * Asset holding the ordered list of stages, looked up by index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JalreTor
{
    [CreateAssetMenu(fileName = "Stage Database", menuName = "Brightfield/Stages Database")]
    public class StagesDatabase : ScriptableObject
    {
        [SerializeField] private List<StageData> stages;
        
        public int StagesCount
        {
            get
            {
                if (stages == null)
                    return 0;
                    
                return stages.Count;
            }
        }
        
        public StageData GetStage(int stageId)
        {
            // When the list is unassigned or empty, an error is logged and null is returned, so
            // callers have to handle null.
            if (stages == null || stages.Count == 0)
            {
                Debug.LogError("[StagesDatabase] stages が空です。StageData を取得できません。");
                return null;
            }

            if (stageId < 0 || stageId >= stages.Count)
            {
                // Out-of-range ids are clamped instead of failing: with 5 stages, -2 returns stage
                // 0 and 9 returns stage 4, and a warning is logged.
                var corrected = Mathf.Clamp(stageId, 0, stages.Count - 1);
                Debug.LogWarning($"[StagesDatabase] 不正な stageId={stageId} を検出。{corrected} にクランプして返します。");
                return stages[corrected];
            }

            return stages[stageId];
        }
    }
}
