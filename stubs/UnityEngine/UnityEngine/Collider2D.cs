// Stand-in for the Unity engine (2D colliders: Collider2D, CircleCollider2D, BoxCollider2D,
// CapsuleCollider2D): not the project's own code. Shapes only; there is no physics step.
namespace UnityEngine
{
    public enum CapsuleDirection2D { Vertical }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
        public CapsuleDirection2D direction { get; set; } = CapsuleDirection2D.Vertical;
    }
}
