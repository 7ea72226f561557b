// Stand-in for the Unity engine (RectTransformUtility): not the project's own code.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Whether a screen point lies in the rect, for an overlay canvas (screen = world space).</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null) return false;
            var local = rect.InverseTransformPoint(screenPoint);
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
