// Stand-in for the Unity engine: Mathf, AnimationCurve/Keyframe.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Mathf, this stub has no Min, Lerp, Pow, Atan2, Approximately, Epsilon,
    /// Infinity or the ToInt rounding methods.
    /// </summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Acos(float f) => (float)Math.Acos(f);
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
        public static float MoveTowards(float c, float t, float d) => Math.Abs(t - c) <= d ? t : c + Sign(t - c) * d;
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
        public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Abs(t - length); }
    }

    /// <summary>
    /// Unity also names Once, with the same value as Clamp. This stub leaves it out.
    /// </summary>
    public enum WrapMode { Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent, inWeight, outWeight;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; inWeight = outWeight = 1f / 3f; }
    }

    /// <summary>
    /// Unlike Unity's AnimationCurve, this stub has no AddKey, length, or static Linear, EaseInOut
    /// and Constant. Evaluate never reads the key weights, so weighted keys, which Unity evaluates
    /// as weighted Béziers, come out as plain Hermite segments.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();
        public AnimationCurve(params Keyframe[] keys) { if (keys != null) m_Keys.AddRange(keys); Sort(); }
        public AnimationCurve() { }
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;
        public Keyframe[] keys { get { return m_Keys.ToArray(); } set { m_Keys = new List<Keyframe>(value ?? new Keyframe[0]); Sort(); } }
        public Keyframe this[int i] => m_Keys[i];
        void Sort() { m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0;
            if (m_Keys.Count == 1) return m_Keys[0].value;
            float t0 = m_Keys[0].time, t1 = m_Keys[m_Keys.Count - 1].time, len = t1 - t0;
            if (time < t0 && len > 0) time = Wrap(time, t0, len, preWrapMode);
            else if (time > t1 && len > 0) time = Wrap(time, t0, len, postWrapMode);
            if (time <= t0) return m_Keys[0].value;
            if (time >= t1) return m_Keys[m_Keys.Count - 1].value;
            int i = 1; while (m_Keys[i].time < time) i++;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float dt = b.time - a.time, t = (time - a.time) / dt;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
        static float Wrap(float time, float t0, float len, WrapMode mode)
        {
            if (mode == WrapMode.Loop) return t0 + Mathf.Repeat(time - t0, len);
            if (mode == WrapMode.PingPong) return t0 + Mathf.PingPong(time - t0, len);
            return time;
        }
    }
}
