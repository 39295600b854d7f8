// Stand-in for Unity's UnityEngine.AnimationCurve and UnityEngine.Keyframe: keyed float curves evaluated by cubic Hermite interpolation, held flat outside the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[Serializable]
	public struct Keyframe {
		float m_time, m_value, m_in_tangent, m_out_tangent;

		public Keyframe(float time, float value) { m_time = time; m_value = value; m_in_tangent = 0f; m_out_tangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) {
			m_time = time; m_value = value; m_in_tangent = inTangent; m_out_tangent = outTangent;
		}

		public float time { get { return m_time; } set { m_time = value; } }
		public float value { get { return m_value; } set { m_value = value; } }
		public float inTangent { get { return m_in_tangent; } set { m_in_tangent = value; } }
		public float outTangent { get { return m_out_tangent; } set { m_out_tangent = value; } }
	}

	[Serializable]
	public class AnimationCurve {
		Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() { m_keys = new Keyframe[0]; }

		// A copy of the keys, ordered by time; setting replaces them all.
		public Keyframe[] keys {
			get { return (Keyframe[])m_keys.Clone(); }
			set {
				List<Keyframe> sorted = new List<Keyframe>(value ?? new Keyframe[0]);
				// Stable sort by time.
				for (int i = 1; i < sorted.Count; ++i) {
					Keyframe k = sorted[i];
					int j = i - 1;
					while (j >= 0 && sorted[j].time > k.time) { sorted[j + 1] = sorted[j]; --j; }
					sorted[j + 1] = k;
				}
				m_keys = sorted.ToArray();
			}
		}

		public int length { get { return m_keys.Length; } }

		public float Evaluate(float time) {
			int n = m_keys.Length;
			if (n == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			if (time >= m_keys[n - 1].time) return m_keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && time >= m_keys[i + 1].time) ++i;
			Keyframe k0 = m_keys[i], k1 = m_keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			// An infinite tangent makes the segment a step holding the first key's value.
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
