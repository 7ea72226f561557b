// Stand-in for the Unity engine (AnimationCurve): not the project's own code.
using System;

namespace UnityEngine
{
    /// <summary>A curve through keys (time, value, tangents), evaluated as cubic Hermite segments.</summary>
    [Serializable]
    public class AnimationCurve
    {
        private float[] times = new float[0];
        private float[] values = new float[0];
        private float[] inTangents = new float[0];
        private float[] outTangents = new float[0];

        /// <summary>A curve from (timeStart, valueStart) to (timeEnd, valueEnd) with flat tangents at both ends.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve { times = new[] { timeStart }, values = new[] { valueStart }, inTangents = new[] { 0f }, outTangents = new[] { 0f } };
            return new AnimationCurve
            {
                times = new[] { timeStart, timeEnd },
                values = new[] { valueStart, valueEnd },
                inTangents = new[] { 0f, 0f },
                outTangents = new[] { 0f, 0f }
            };
        }

        /// <summary>The curve's value at time; before the first key and after the last the end values hold.</summary>
        public float Evaluate(float time)
        {
            int n = times.Length;
            if (n == 0) return 0f;
            if (time <= times[0]) return values[0];
            if (time >= times[n - 1]) return values[n - 1];
            int i = 0;
            while (time > times[i + 1]) i++;
            float dt = times[i + 1] - times[i];
            float t = (time - times[i]) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * values[i] + (t3 - 2f * t2 + t) * dt * outTangents[i]
                 + (-2f * t3 + 3f * t2) * values[i + 1] + (t3 - t2) * dt * inTangents[i + 1];
        }
    }
}
