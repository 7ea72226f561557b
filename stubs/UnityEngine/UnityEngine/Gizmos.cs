// Stand-in for the Unity engine (Gizmos): not the project's own code. The editor draws gizmos; here
// the lines drawn are kept so the host can look at them.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static readonly List<(Vector3 from, Vector3 to, Color color)> Lines = new List<(Vector3, Vector3, Color)>();

        public static void DrawLine(Vector3 from, Vector3 to) => Lines.Add((from, to, color));
    }
}
