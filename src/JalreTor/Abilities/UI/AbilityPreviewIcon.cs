using UnityEngine;
using UnityEngine.UI;

namespace JalreTor.Abilities.UI
{
    /// <summary>
    /// The icon the abilities window shows next to the active or passive abilities while a card is
    /// pointed at, in the frame of its kind.
    /// </summary>
    public class AbilityPreviewIcon : MonoBehaviour
    {
        [SerializeField] Image iconImage;
        [SerializeField] GameObject activeFrame;
        [SerializeField] GameObject passiveFrame;

        public void SetIcon(Sprite icon, bool isActive)
        {
            iconImage.sprite = icon;
            iconImage.color = Color.white;

            if (activeFrame != null) activeFrame.SetActive(isActive);
            if (passiveFrame != null) passiveFrame.SetActive(!isActive);
        }
    }
}
