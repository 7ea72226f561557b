// Stand-in for the Unity engine (UnityEngine.UI.RawImage): not the project's own code.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
