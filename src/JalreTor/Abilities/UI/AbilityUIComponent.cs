using UnityEngine;

namespace JalreTor.Abilities.UI
{
    /// <summary>
    /// Marks an icon of a taken ability in the active or passive abilities row, so the abilities
    /// window can find the row's icons.
    /// </summary>
    public class AbilityUIComponent : MonoBehaviour
    {
    }
}
