// Stand-in for the Unity engine (Renderer, SpriteRenderer): not the project's own code. Nothing
// is drawn; a renderer keeps what it would draw with.
namespace UnityEngine
{
    public enum SpriteDrawMode { Tiled = 2 }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }
}
