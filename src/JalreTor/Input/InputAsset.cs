using UnityEngine.InputSystem;

namespace JalreTor.Input
{
    /// <summary>
    /// The game's input actions, as the input asset lays them out: the UI map with Back and
    /// Submit, each bound to a key and a gamepad button. The map is enabled when it is made.
    /// </summary>
    public class InputAsset
    {
        public UIActions UI { get; }

        public InputAsset()
        {
            var uiMap = new InputActionMap("UI");
            UI = new UIActions(uiMap);
            uiMap.Enable();
        }

        public class UIActions
        {
            public InputAction Back { get; }
            public InputAction Submit { get; }

            public UIActions(InputActionMap map)
            {
                Back = map.AddAction("Back", InputActionType.Button, "<Keyboard>/escape").AddBinding("<Gamepad>/buttonEast");
                Submit = map.AddAction("Submit", InputActionType.Button, "<Keyboard>/enter").AddBinding("<Gamepad>/buttonSouth");
            }
        }
    }
}
