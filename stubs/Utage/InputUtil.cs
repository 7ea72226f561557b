// Stand-in for the visual-novel engine (Utage InputUtil): not the project's own code.
using UnityEngine;

namespace Utage
{
    public static class InputUtil
    {
        /// <summary>The right mouse button went down this frame (legacy Input, as the host sets it).</summary>
        public static bool IsMouseRightButtonDown() => Input.GetMouseButtonDown(1);
    }
}
