// Stand-in for the Unity engine: AnimationCurve and Keyframe (real Hermite interpolation, clamped ends).
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		float m_Time, m_Value, m_InTangent, m_OutTangent;

		public Keyframe (float time, float value) : this (time, value, 0f, 0f) { }

		public Keyframe (float time, float value, float inTangent, float outTangent)
		{
			m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	public sealed class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve (params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys {
			get { return (Keyframe[])m_Keys.Clone (); }
			set {
				m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone ();
				Array.Sort (m_Keys, (a, b) => a.time.CompareTo (b.time));
			}
		}

		public int length { get { return m_Keys.Length; } }

		/// <summary>
		/// Times outside the keys always clamp to the end key's value in this stub; Unity instead
		/// applies the curve's preWrapMode and postWrapMode, which can loop or ping-pong.
		/// </summary>
		public float Evaluate (float time)
		{
			int n = m_Keys.Length;
			if (n == 0)
				return 0f;
			if (time <= m_Keys[0].time)
				return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time)
				return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time)
				i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f || float.IsInfinity (k0.outTangent) || float.IsInfinity (k1.inTangent))
				return k0.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (t3 - t2) * m1 + (-2f * t3 + 3f * t2) * k1.value;
		}
	}
}
