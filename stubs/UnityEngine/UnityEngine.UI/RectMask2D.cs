// Stand-in for the Unity engine (UnityEngine.UI): not the project's own code.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Clips its children to its rect less the padding (x left, y bottom, z right, w top).</summary>
    public class RectMask2D : UIBehaviour
    {
        public Vector4 padding { get; set; }
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
    }
}
