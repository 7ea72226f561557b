using UnityEngine;

namespace JalreTor
{
    /// <summary>
    /// The stage's field: a rectangle of fieldSize centred on this object.
    /// </summary>
    public class FieldManager : MonoBehaviour
    {
        [SerializeField] Vector2 fieldSize = new Vector2(20f, 20f);

        /// <summary>
        /// Whether the position is inside the field. With useOffset the field is inset by offset on
        /// each side: size (20, 20) and offset (1, 2) accept x in -9..9 and y in -8..8.
        /// </summary>
        public bool ValidatePosition(Vector2 position, Vector2 offset, bool useOffset)
        {
            Vector2 center = transform.position;
            Vector2 half = fieldSize / 2;
            if (useOffset) half -= offset;

            return position.x >= center.x - half.x && position.x <= center.x + half.x
                && position.y >= center.y - half.y && position.y <= center.y + half.y;
        }

        /// <summary>
        /// A random point on the field's border.
        /// </summary>
        public Vector2 GetRandomBorderPosition()
        {
            Vector2 center = transform.position;
            Vector2 half = fieldSize / 2;

            // A point along the perimeter, walked from the bottom-left corner counter-clockwise.
            float distance = Random.Range(0f, 2 * (fieldSize.x + fieldSize.y));
            if (distance < fieldSize.x) return center + new Vector2(-half.x + distance, -half.y);
            distance -= fieldSize.x;
            if (distance < fieldSize.y) return center + new Vector2(half.x, -half.y + distance);
            distance -= fieldSize.y;
            if (distance < fieldSize.x) return center + new Vector2(half.x - distance, half.y);
            distance -= fieldSize.x;
            return center + new Vector2(-half.x, half.y - distance);
        }
    }
}
