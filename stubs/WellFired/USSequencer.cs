// Stand-in for the WellFired uSequencer USSequencer: a timeline of the USEventBase components below it (any depth, found when
// it first plays), run by its own clock in a private Update() while playing.
// Each frame, in FireTime order, an event whose FireTime is reached fires (FireEvent) once; then, if its Duration is above 0,
// it gets ProcessEvent(RunningTime - FireTime) each frame, the last time with its Duration, followed by EndEvent once.
// When RunningTime reaches Duration the sequence is complete: events still running get their last ProcessEvent and EndEvent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WellFired {
	public class USSequencer : MonoBehaviour {
		class Entry {
			public USEventBase e;
			public bool fired;
			public bool ended;
		}

		List<Entry> m_entries = new List<Entry>();
		bool m_playing;
		bool m_started;
		bool m_complete;
		float m_running_time;

		// Seconds the sequence lasts (serialized, as in uSequencer).
		[SerializeField] float duration = 10f;
		public float Duration { get { return duration; } set { duration = value; } }
		public float RunningTime { get { return m_running_time; } }
		public bool IsPlaying { get { return m_playing; } }
		public bool IsComplete { get { return m_complete; } }
		public bool HasSequenceBeenStarted { get { return m_started; } }

		// Starts, or resumes after Pause. A complete sequence starts again from 0 (its events fire again).
		public void Play() {
			if (m_complete) rewind();
			if (!m_started) start();
			m_playing = true;
		}

		// Halts the clock; Play resumes.
		public void Pause() { m_playing = false; }

		// StopEvent on every fired event (last fired first), then back to the state before the first Play.
		public void Stop() {
			for (int i = m_entries.Count - 1; i >= 0; --i) {
				Entry en = m_entries[i];
				if (en.fired && en.e != null) en.e.StopEvent();
			}
			rewind();
		}

		// Fires every event not yet fired whose FireOnSkip is true, runs every fired event with a duration to its end,
		// and completes the sequence.
		public void Skip() {
			if (!m_started) start();
			foreach (Entry en in m_entries) {
				if (en.e == null) continue;
				if (!en.fired && en.e.FireOnSkip) fire(en);
				if (en.fired && !en.ended) finish(en);
			}
			m_running_time = Duration;
			m_playing = false;
			m_complete = true;
		}

		void start() {
			m_started = true;
			m_entries = GetComponentsInChildren<USEventBase>()
				.OrderBy(e => e.FireTime)
				.Select(e => new Entry { e = e })
				.ToList();
			foreach (Entry en in m_entries) en.e.Sequence = this;
		}

		void rewind() {
			m_entries = new List<Entry>();
			m_playing = false;
			m_started = false;
			m_complete = false;
			m_running_time = 0f;
		}

		void fire(Entry en) {
			en.fired = true;
			en.e.FireEvent();
			if (en.e.Duration <= 0f) en.ended = true;
		}

		void finish(Entry en) {
			en.ended = true;
			en.e.ProcessEvent(en.e.Duration);
			en.e.EndEvent();
		}

		void Update() {
			if (!m_playing) return;
			m_running_time = Mathf.Min(m_running_time + Time.deltaTime, Duration);
			foreach (Entry en in m_entries.ToArray()) {
				if (!m_playing) break;
				if (en.e == null || en.ended) continue;
				if (!en.fired) {
					if (m_running_time < en.e.FireTime) continue;
					fire(en);
					if (en.ended) continue;
				}
				float t = m_running_time - en.e.FireTime;
				if (t < en.e.Duration) en.e.ProcessEvent(t);
				else finish(en);
			}
			if (m_playing && m_running_time >= Duration) {
				foreach (Entry en in m_entries) {
					if (en.e != null && en.fired && !en.ended) finish(en);
				}
				m_playing = false;
				m_complete = true;
			}
		}
	}
}
