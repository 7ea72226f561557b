using UnityEngine;

namespace JalreTor.Save
{
    public class StageSave : ISave
    {
        [SerializeField] private int maxReachedStageId;
        [SerializeField] private int selectedStageId;

        public int MaxReachedStageId => maxReachedStageId;
        public int SelectedStageId => selectedStageId;

        public void SetMaxReachedStageId(int stageId)
        {
            maxReachedStageId = stageId;
        }

        /// <summary>
        /// Nothing to prepare, because both ids are serialized fields written as they stand.
        /// </summary>
        public void Flush() { }
    }
}
