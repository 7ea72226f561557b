using UnityEngine;

namespace JalreTor.UI
{
    /// <summary>
    /// The status display. Its panel is what StatusBackgroundController puts its background behind.
    /// </summary>
    public class StatusDisplayUI : MonoBehaviour
    {
        [SerializeField] private GameObject statusPanel; // 状態パネル
    }
}
