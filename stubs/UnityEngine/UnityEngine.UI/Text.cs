// Stand-in for the Unity engine (UnityEngine.UI.Text): not the project's own code.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
