// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe (the engine is not here); only what the game calls.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0; outTangent = 0; }
    }

    public class AnimationCurve
    {
        Keyframe[] _keys;
        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
            Array.Sort(_keys, (p, q) => p.time.CompareTo(q.time));
        }

        // Clamped outside the keys; cubic Hermite between two keys.
        public float Evaluate(float time)
        {
            int n = _keys.Length;
            if (n == 0) return 0;
            if (time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[n - 1].time) return _keys[n - 1].value;
            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe a = _keys[i - 1], b = _keys[i];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt
                 + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }
}
