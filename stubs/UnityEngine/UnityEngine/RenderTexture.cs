// Stand-in for the Unity engine (RenderTexture): not the project's own code.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private bool created;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public int depth { get; set; }
        public bool IsCreated() => created;
        public void Release() => created = false;
    }
}
