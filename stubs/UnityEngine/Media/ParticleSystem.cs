// Stand-in for Unity's UnityEngine.ParticleSystem: no particles, only its clock. It plays for `duration` seconds (never loops),
// advancing itself in a private Update(); it is alive while playing, or paused before its end.
using System.Collections.Generic;

namespace UnityEngine {
	public class ParticleSystem : Behaviour {
		// A view of the system's emission settings; like Unity's, writing through a copy changes the system.
		public struct EmissionModule {
			readonly ParticleSystem m_system;
			internal EmissionModule(ParticleSystem system) { m_system = system; }
			public bool enabled { get { return m_system.m_emission_enabled; } set { m_system.m_emission_enabled = value; } }
		}

		bool m_emission_enabled = true;
		bool m_playing;
		bool m_paused;
		float m_time;

		// Seconds one cycle lasts (settable here so placeholders can be given a length).
		public float duration { get; set; } = 5f;
		public bool isPlaying { get { return m_playing; } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		// Starts (or resumes after a pause or Simulate) this system and, with withChildren, those below it.
		public void Play(bool withChildren = true) {
			foreach (ParticleSystem ps in systems(withChildren)) {
				if (ps.m_playing) continue;
				if (!ps.m_paused) ps.m_time = 0f;
				ps.m_playing = true;
				ps.m_paused = false;
			}
		}

		public void Stop(bool withChildren = true) {
			foreach (ParticleSystem ps in systems(withChildren)) { ps.m_playing = false; ps.m_paused = false; ps.m_time = 0f; }
		}

		public bool IsAlive(bool withChildren = true) {
			foreach (ParticleSystem ps in systems(withChildren)) {
				if (ps.m_playing || (ps.m_paused && ps.m_time < ps.duration)) return true;
			}
			return false;
		}

		// Restarts the system at time t (as Unity's default restart = true) and leaves it paused there.
		public void Simulate(float t, bool withChildren) {
			foreach (ParticleSystem ps in systems(withChildren)) {
				ps.m_playing = false;
				ps.m_paused = true;
				ps.m_time = Mathf.Min(Mathf.Max(t, 0f), ps.duration);
			}
		}

		IEnumerable<ParticleSystem> systems(bool with_children) {
			if (!with_children) return new ParticleSystem[] { this };
			List<ParticleSystem> all = new List<ParticleSystem> { this };
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
				if (ps != this) all.Add(ps);
			}
			return all;
		}

		// Unity gives every particle system a ParticleSystemRenderer.
		void Awake() {
			if (GetComponent<ParticleSystemRenderer>() == null) gameObject.AddComponent<ParticleSystemRenderer>();
		}

		void Update() {
			if (!m_playing) return;
			m_time += Time.deltaTime;
			if (m_time >= duration) { m_time = duration; m_playing = false; }
		}
	}
}
