using UnityEngine;

namespace JalreTor.Extensions
{
    public static class VectorExtensions
    {
        public static Vector2 XY(this Vector3 vector)
        {
            return new Vector2(vector.x, vector.y);
        }

        /// <summary>
        /// Returns a copy with the new y; the vector itself is a value and stays as it was.
        /// </summary>
        public static Vector2 SetY(this Vector2 vector, float y)
        {
            return new Vector2(vector.x, y);
        }
    }
}
