// Stand-in for the Unity engine (LineRenderer): not the project's own code. It keeps the line's
// points and style; nothing is drawn.
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }

        /// <summary>Resizing keeps the points that stay and adds new ones at the origin.</summary>
        public int positionCount
        {
            get => positions.Length;
            set { System.Array.Resize(ref positions, Mathf.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
}
