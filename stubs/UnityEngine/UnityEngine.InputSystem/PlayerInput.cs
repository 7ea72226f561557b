// Stand-in for the Unity Input System package (PlayerInput): not the project's own code.
namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        private InputActionMap currentMap;

        public InputActionAsset actions { get; set; }
        public string defaultActionMap { get; set; }
        public InputActionMap currentActionMap
        {
            get => currentMap;
            set { currentMap?.Disable(); currentMap = value; currentMap?.Enable(); }
        }

        private void OnEnable()
        {
            if (currentMap == null && actions != null)
                currentActionMap = actions.FindActionMap(defaultActionMap ?? "") ?? (actions.actionMaps.Count > 0 ? actions.actionMaps[0] : null);
        }
        private void OnDisable() => currentMap?.Disable();

        public void SwitchCurrentActionMap(string mapNameOrId) => currentActionMap = actions?.FindActionMap(mapNameOrId);
    }
}
