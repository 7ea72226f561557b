using JalreTor.Audio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JalreTor.UI
{
    /// <summary>
    /// On/off switch of the settings window. SetToggle only shows the state; a click flips it and
    /// raises onChanged with the new state.
    /// </summary>
    public class ToggleBehavior : MonoBehaviour
    {
        [SerializeField] Button button;
        [SerializeField] GameObject onObject;
        [SerializeField] GameObject offObject;

        public UnityAction<bool> onChanged;

        bool isOn;

        void Awake()
        {
            button.onClick.AddListener(OnClicked);
        }

        public void SetToggle(bool value)
        {
            isOn = value;

            if (onObject != null) onObject.SetActive(isOn);
            if (offObject != null) offObject.SetActive(!isOn);
        }

        public void Select()
        {
            button.Select();
        }

        void OnClicked()
        {
            GameController.AudioManager.PlaySound(AudioManager.BUTTON_CLICK_HASH);
            SetToggle(!isOn);

            onChanged?.Invoke(isOn);
        }

        void OnDestroy()
        {
            button.onClick.RemoveListener(OnClicked);
        }
    }
}
