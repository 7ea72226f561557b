// Stand-in for the Unity engine (UnityEngine.UI.GraphicRaycaster): not the project's own code.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour { }
}
