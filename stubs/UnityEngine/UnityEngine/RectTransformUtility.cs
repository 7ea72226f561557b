// Stand-in for the Unity engine (RectTransformUtility): not the project's own code.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// Whether a screen point lies inside the rect. On an overlay canvas a RectTransform's world
        /// position is in screen pixels, so the rect's world corners are its screen corners.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null) return false;
            Rect r = rect.rect;
            Vector3 a = rect.TransformPoint(new Vector3(r.x, r.y, 0f));
            Vector3 b = rect.TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            return screenPoint.x >= Mathf.Min(a.x, b.x) && screenPoint.x <= Mathf.Max(a.x, b.x)
                && screenPoint.y >= Mathf.Min(a.y, b.y) && screenPoint.y <= Mathf.Max(a.y, b.y);
        }
    }
}
