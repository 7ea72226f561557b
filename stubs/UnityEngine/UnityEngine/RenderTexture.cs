// Stand-in for the Unity engine (RenderTexture): not the project's own code. A minimal version
// written by issue3 for VideoPlayer.targetTexture; issue7 owns this type.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private bool created;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public int depth { get; set; }
        public bool Create() => created = true;
        public bool IsCreated() => created;
        public void Release() => created = false;
    }
}
