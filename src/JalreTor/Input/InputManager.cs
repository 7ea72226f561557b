using JalreTor.Save;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace JalreTor.Input
{
    /// <summary>
    /// The player's input: the actions, the highlighted button, and which way of playing is
    /// active. The active input follows the device used last and is kept in InputSave.
    /// </summary>
    public class InputManager
    {
        private readonly SaveManager saveManager;
        private readonly InputSave save;

        public InputAsset InputAsset { get; }
        public Highlights Highlights { get; }
        public JoystickBehavior Joystick => JoystickBehavior.Instance;
        public InputType ActiveInput => save.ActiveInput;

        /// <summary>
        /// Raised with the previous and the new input type when the active input changes.
        /// </summary>
        public event UnityAction<InputType, InputType> onInputChanged;

        public InputManager(SaveManager saveManager)
        {
            this.saveManager = saveManager;
            save = saveManager.GetSave<InputSave>("Input");
            InputAsset = new InputAsset();
            Highlights = new Highlights();
        }

        /// <summary>
        /// Called each frame by GameController. A gamepad button or stick switches to the
        /// gamepad, a key to the keyboard, and on a touch device a press on the screen switches to
        /// the on-screen joystick.
        /// </summary>
        public void Update()
        {
            var gamepad = Gamepad.current;
            var keyboard = Keyboard.current;
            var pointer = Mouse.current;

            if (gamepad != null && (gamepad.buttonSouth.wasPressedThisFrame || gamepad.buttonEast.wasPressedThisFrame
                || gamepad.leftStick.IsActuated() || gamepad.dpad.IsActuated()))
            {
                SetActiveInput(InputType.Gamepad);
            }
            else if (keyboard != null && keyboard.anyKey.wasPressedThisFrame)
            {
                SetActiveInput(InputType.Keyboard);
            }
            else if (Application.isMobilePlatform && pointer != null && pointer.leftButton.wasPressedThisFrame)
            {
                SetActiveInput(InputType.UIJoystick);
            }
        }

        void SetActiveInput(InputType inputType)
        {
            var prevInput = save.ActiveInput;
            if (prevInput == inputType) return;

            save.ActiveInput = inputType;
            saveManager.Save(false);
            onInputChanged?.Invoke(prevInput, inputType);
        }
    }
}
