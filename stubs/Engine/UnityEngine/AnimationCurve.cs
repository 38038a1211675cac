// Stand-in for the Unity engine's AnimationCurve, Keyframe and Gradient (not the real engine): real evaluation (Hermite between keys, with their tangents, as Unity).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set { m_Keys = value.OrderBy(k => k.time).ToList(); }
        }

        /// <summary>
        /// Times outside the keys give the first or last key's value, as with Unity's default
        /// clamping; unlike Unity, this stub has no preWrapMode or postWrapMode to change that.
        /// </summary>
        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float t = (time - a.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// This stub's Gradient has no colorKeys, alphaKeys or SetKeys as Unity's has, so it
        /// evaluates only its serialized keys: opaque white unless loaded otherwise.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Sample(m_ColorKeys.Select(k => new KeyValuePair<float, Vector4>(k.time, k.color)).ToArray(), time);
            Vector4 a = Sample(m_AlphaKeys.Select(k => new KeyValuePair<float, Vector4>(k.time, new Vector4(k.alpha, 0f, 0f, 0f))).ToArray(), time);
            c.a = a.x;
            return c;
        }

        static Vector4 Sample(KeyValuePair<float, Vector4>[] keys, float t)
        {
            if (keys.Length == 0) return Vector4.one;
            if (t <= keys[0].Key) return keys[0].Value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (t > keys[i].Key) continue;
                float span = keys[i].Key - keys[i - 1].Key;
                return Vector4.Lerp(keys[i - 1].Value, keys[i].Value, span <= 0f ? 1f : (t - keys[i - 1].Key) / span);
            }
            return keys[keys.Length - 1].Value;
        }
    }
}
