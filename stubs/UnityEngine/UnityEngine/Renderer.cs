// Stand-in for the Unity engine (Renderer, SpriteRenderer): not the project's own code.
namespace UnityEngine
{
    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class Renderer : Component
    {
        private Material materialField, sharedField;
        private bool enabledField = true;

        public bool enabled { get => enabledField; set => enabledField = value; }
        public bool isVisible => enabledField && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>The shared material; reading material makes this renderer's own copy, as Unity does.</summary>
        public Material sharedMaterial { get => sharedField; set { sharedField = value; materialField = null; } }
        public Material material
        {
            get
            {
                if (materialField == null && sharedField != null) { materialField = new Material(sharedField); materialField.name = sharedField.name + " (Instance)"; }
                return materialField ?? sharedField;
            }
            set { materialField = value; sharedField = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }
}
