// Stand-in for Unity's UnityEngine.AudioSource and AudioClip, and UnityEngine.Audio's AudioMixer and AudioMixerGroup: no sound,
// only the playback clock. A source plays its clip for clip.length seconds from the frame after Play() (again and again if loop is set),
// advancing itself in a private Update().
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine {
	// A clip with no samples: its length is settable so placeholders can be given one; a blank placeholder has length 0.
	public sealed class AudioClip : Object {
		public AudioClip() {}
		public float length { get; set; }
	}

	public class AudioSource : Behaviour {
		bool m_playing;
		bool m_paused;
		float m_time;
		int m_play_frame;

		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		// Playing and not paused.
		public bool isPlaying { get { return m_playing && !m_paused; } }

		// Seconds into the clip.
		public float time {
			get { return m_time; }
			set { m_time = Mathf.Max(0f, clip != null ? Mathf.Min(value, clip.length) : value); }
		}

		// Starts clip from its beginning (nothing without a clip).
		public void Play() {
			m_paused = false;
			m_time = 0f;
			m_playing = clip != null;
			m_play_frame = Time.frameCount;
		}

		public void Pause() { if (m_playing) m_paused = true; }
		public void UnPause() { m_paused = false; }
		public void Stop() { m_playing = false; m_paused = false; m_time = 0f; }

		void OnEnable() {
			if (playOnAwake && clip != null) Play();
		}

		// A disabled source, or one on a deactivated object, stops.
		void OnDisable() { Stop(); }

		void Update() {
			if (!isPlaying || m_play_frame == Time.frameCount) return;
			if (clip == null) { Stop(); return; }
			m_time += Time.deltaTime;
			if (m_time >= clip.length && loop) m_time = clip.length > 0f ? m_time % clip.length : 0f;
			else if (m_time >= clip.length) Stop();
		}
	}
}

namespace UnityEngine.Audio {
	// Keeps exposed parameters by name.
	public class AudioMixer : Object {
		readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();

		// Host API: the parameters set so far.
		public Dictionary<string, float> parameters { get { return m_parameters; } }

		public bool SetFloat(string name, float value) { m_parameters[name] = value; return true; }

		// False (and value 0) for a parameter never set.
		public bool GetFloat(string name, out float value) { return m_parameters.TryGetValue(name, out value); }
	}

	public class AudioMixerGroup : Object {}
}
