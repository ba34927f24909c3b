// Stands in for Unity's AnimationCurve and Keyframe; not Unity itself.
namespace UnityEngine
{
    public struct Keyframe
    {
        /// <summary>
        /// Internal fields here, where Unity's Keyframe exposes time, value and the tangents
        /// publicly.
        /// </summary>
        internal float time, value, inTangent, outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys;
        }

        // Both keys take the line's slope.
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // Equal start and end times divide by zero here, unlike Unity, which returns a one-key
            // curve.
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));

        // Cubic Hermite between neighbouring keys, held at the first and last key outside them.
        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            for (int i = 1; i < _keys.Length; i++)
            {
                Keyframe a = _keys[i - 1], b = _keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                     + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return _keys[_keys.Length - 1].value;
        }
    }
}
