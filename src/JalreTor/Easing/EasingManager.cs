/*
 * Runs the coroutines behind easings on one host object, which Instance makes on first need and
 * keeps across scene loads. StartEasing hands a routine to that host and StopEasing stops one
 * there. DoNextFrame builds an EasingCoroutine with both numbers zero and no per-step callback,
 * optionally with a finish action.
 */
using System;
using System.Collections;
using UnityEngine;

namespace JalreTor.Easing
{
    /// <summary>
    /// Runs the easings on one object that stays across scenes; it is made on first use.
    /// </summary>
    public class EasingManager : MonoBehaviour
    {
        private static EasingManager instance;

        private static EasingManager Instance
        {
            get
            {
                // Unity's null check also counts a destroyed host as missing, so a new one is made
                // in its place.
                if (instance == null)
                {
                    var holder = new GameObject("Easing Manager");
                    DontDestroyOnLoad(holder);
                    instance = holder.AddComponent<EasingManager>();
                }
                return instance;
            }
        }

        public static IEasingCoroutine DoNextFrame()
        {
            return new EasingCoroutine(0f, 0f, null);
        }

        public static IEasingCoroutine DoNextFrame(Action action)
        {
            return new EasingCoroutine(0f, 0f, null).SetOnFinish(action);
        }

        internal static Coroutine StartEasing(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        internal static void StopEasing(Coroutine coroutine)
        {
            // Reads the field rather than Instance, so stopping never creates a host.
            if (instance != null) instance.StopCoroutine(coroutine);
        }
    }
}
