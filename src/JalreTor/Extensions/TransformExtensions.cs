using UnityEngine;

namespace JalreTor.Extensions
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Puts the transform at its parent's origin, unrotated and at scale 1.
        /// </summary>
        public static void ResetLocal(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }
}
