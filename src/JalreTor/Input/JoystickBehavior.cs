using UnityEngine;

namespace JalreTor.Input
{
    /// <summary>
    /// The on-screen joystick of the stage. Hide and Show set whether it is wanted; ForceHide
    /// keeps it hidden whatever Show says, until it is released.
    /// </summary>
    public class JoystickBehavior : MonoBehaviour
    {
        public static JoystickBehavior Instance { get; private set; }

        [SerializeField] GameObject visuals;

        bool isShown = true;
        bool isForceHidden;

        private void Awake()
        {
            Instance = this;
        }

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        public void Show()
        {
            isShown = true;
            RefreshVisibility();
        }

        public void Hide()
        {
            isShown = false;
            RefreshVisibility();
        }

        public void ForceHide(bool forceHide)
        {
            isForceHidden = forceHide;
            RefreshVisibility();
        }

        void RefreshVisibility()
        {
            var target = visuals != null ? visuals : gameObject;
            target.SetActive(isShown && !isForceHidden);
        }
    }
}
