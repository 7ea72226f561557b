// Stand-in for the Unity Input System package (PlayerInput): not the project's own code. While
// enabled it keeps its asset's first action map enabled.
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        private InputActionAsset asset;

        public InputActionAsset actions
        {
            get => asset;
            set { asset = value; if (isActiveAndEnabled) OnEnable(); }
        }

        private void OnEnable() => asset?.maps.FirstOrDefault()?.Enable();
        private void OnDisable() => asset?.maps.FirstOrDefault()?.Disable();
    }
}
