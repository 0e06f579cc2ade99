// Stand-in for the Unity engine's AnimationCurve and Keyframe (Hermite-evaluated curves), written for this project's build.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>
    /// Unity's enum also has Once and Clamp, both equal to 1; this stub does not define them.
    /// </summary>
    public enum WrapMode
    {
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8
    }

    [Serializable]
    public class AnimationCurve
    {
        // Kept sorted by time.
        [SerializeField]
        private List<Keyframe> m_Keys = new List<Keyframe>();

        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return m_Keys.Count; } }

        public Keyframe this[int index] { get { return m_Keys[index]; } }

        // Adds the key in time order; a key at an existing time is refused (-1), as Unity does.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time)
                i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time)
                return -1;
            m_Keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
                return 0f;
            if (count == 1)
                return m_Keys[0].value;

            Keyframe first = m_Keys[0];
            Keyframe last = m_Keys[count - 1];
            float span = last.time - first.time;
            if (time < first.time)
                time = WrapTime(time, first.time, span, preWrapMode, true);
            else if (time > last.time)
                time = WrapTime(time, first.time, span, postWrapMode, false);

            if (time <= first.time)
                return first.value;
            if (time >= last.time)
                return last.value;

            int i = 1;
            while (i < count - 1 && m_Keys[i].time < time)
                i++;
            return Hermite(m_Keys[i - 1], m_Keys[i], time);
        }

        private static float WrapTime(float time, float start, float span, WrapMode mode, bool before)
        {
            if (span <= 0f)
                return start;
            if (mode == WrapMode.Loop)
                return start + Mathf.Repeat(time - start, span);
            if (mode == WrapMode.PingPong)
                return start + Mathf.PingPong(time - start, span);
            return before ? start : start + span;
        }

        private static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k0.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            float a = 2f * t3 - 3f * t2 + 1f;
            float b = t3 - 2f * t2 + t;
            float c = t3 - t2;
            float d = -2f * t3 + 3f * t2;
            return a * k0.value + b * m0 + c * m1 + d * k1.value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, tangent, tangent), new Keyframe(timeEnd, valueEnd, tangent, tangent));
        }
    }

    /// <summary>
    /// Empty in this stub. Unity's Gradient holds colour and alpha keys and has an Evaluate method,
    /// but none of that exists here.
    /// </summary>
    [Serializable]
    public class Gradient
    {
    }
}
