// Stand-in for the Unity engine (3D Collider and the OnMouse* messages colliders receive): not
// the project's own code. The host says which object the mouse is over and presses the button;
// objects with a collider get OnMouseEnter/Exit/Down/Up/UpAsButton, as Unity sends them.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public static class MouseEvents
    {
        private static GameObject over, pressed;

        // 2D colliders (another stand-in's types) count too: any component of a Collider2D kind.
        private static bool HasCollider(GameObject go) =>
            go != null && go.activeInHierarchy && go.GetComponents<Component>().Any(c =>
                c is Collider col ? col.enabled : IsCollider2D(c.GetType()));
        private static bool IsCollider2D(System.Type t) { for (; t != null; t = t.BaseType) if (t.Name == "Collider2D") return true; return false; }

        /// <summary>Host: the mouse is now over target (null: over nothing).</summary>
        public static void MoveOver(GameObject target)
        {
            if (!HasCollider(target)) target = null;
            if (target == over) return;
            var old = over;
            over = target;
            if (old != null) old.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
            if (target != null) target.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Host: the left button goes down (Input sees Mouse0 pressed); the object under it gets OnMouseDown.</summary>
        public static void Down()
        {
            Input.Press(KeyCode.Mouse0);
            pressed = over;
            if (pressed != null) pressed.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Host: the left button comes up; the pressed object gets OnMouseUp, and OnMouseUpAsButton when still under it.</summary>
        public static void Up()
        {
            var p = pressed;
            pressed = null;
            if (p == null || p.destroyed) return;
            p.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            if (p == over) p.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset() { over = pressed = null; }
    }
}
