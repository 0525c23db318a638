// Part of the engine stand-in: AnimationCurve and Keyframe, curves evaluated as the engine does (Hermite segments).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>One key of an AnimationCurve: a value at a time, with the slopes arriving and leaving.</summary>
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	/// <summary>A curve through keys sorted by time; before the first and after the last key it holds their values.</summary>
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys = new List<Keyframe>();
				if (value != null) foreach (Keyframe k in value) Insert(k);
			}
		}

		public int length { get { return m_Keys.Count; } }

		/// <summary>Adds a key keeping the time order; -1 when a key at that time exists.</summary>
		public int AddKey(Keyframe key)
		{
			foreach (Keyframe k in m_Keys) if (k.time == key.time) return -1;
			return Insert(key);
		}

		/// <summary>Adds a key with the curve's slope at that time, so the curve keeps its shape.</summary>
		public int AddKey(float time, float value)
		{
			float slope = 0f;
			if (m_Keys.Count >= 2 && time > m_Keys[0].time && time < m_Keys[m_Keys.Count - 1].time)
			{
				const float h = 1E-3f;
				slope = (Evaluate(time + h) - Evaluate(time - h)) / (2f * h);
			}
			return AddKey(new Keyframe(time, value, slope, slope));
		}

		int Insert(Keyframe key)
		{
			int i = m_Keys.Count;
			while (i > 0 && m_Keys[i - 1].time > key.time) i--;
			m_Keys.Insert(i, key);
			return i;
		}

		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			Keyframe first = m_Keys[0], last = m_Keys[n - 1];
			if (n == 1 || time <= first.time) return first.value;
			if (time >= last.time) return last.value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			if (float.IsInfinity(m0) || float.IsNaN(m0) || float.IsInfinity(m1) || float.IsNaN(m1)) return k0.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			float a = 2f * t3 - 3f * t2 + 1f, b = t3 - 2f * t2 + t, c = t3 - t2, d = -2f * t3 + 3f * t2;
			return a * k0.value + b * m0 + c * m1 + d * k1.value;
		}
	}
}
