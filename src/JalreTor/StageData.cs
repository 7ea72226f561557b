using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// One stage of the StagesDatabase.
    /// </summary>
    [CreateAssetMenu(fileName = "Stage Data", menuName = "Brightfield/Stage Data")]
    public class StageData : ScriptableObject
    {
    }
}
