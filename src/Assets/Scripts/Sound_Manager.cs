using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

namespace N_game
{
	public class Sound_Manager : MonoBehaviour
	{
		// MIN and MAX values for linear sliders in UI
		private const float C_MIXER_ATTENUATION_SCALE = 20.0f;
		// Per Documentation: Values less than -80 just need to go to zero, since -80 is minimum volume setting in audio mixer
		private const float C_MINIMUM_ATTENUATION = -80.0f;
		// Anything less than this needs to be 0 for the game
		private const float C_MINIMUM_VOLUME = 0.01f;
		
		// Parameters on Audio Mixer
		private const string C_MASTER_VOLUME = "MASTER_VOLUME";
		private const string C_MUSIC_VOLUME = "MUSIC_VOLUME";
		private const string C_SFX_VOLUME = "SFX_VOLUME";
		private const string C_MASTER_FADE_VOLUME = "MASTER_FADE_VOLUME";

		[SerializeField] private AudioMixer m_master_mixer;
		[SerializeField] private AudioMixerGroup m_sfx_mixer_group;
		[SerializeField] private AudioSource m_music_source;
		[SerializeField] private AudioSource m_ambient_source;
		[SerializeField] private AudioSource m_sfx_source;		
		private List<AudioSource> m_audio_sources;
		private List<AudioSource> m_all_sfx_audio_sources;

		[SerializeField] private AudioClip m_combat_start_stinger;
		[SerializeField] private AudioClip m_combat_victory_stinger;
		[SerializeField] private AudioClip m_combat_victory_loop;
		[SerializeField] private AudioClip m_combat_fail_stinger;
		[SerializeField] private AudioClip m_combat_fail_loop;
		[SerializeField] private Sound_Clip_Entry[] m_sound_clip_entries;	

		private static Sound_Manager m_self_reference;
		private AudioClip m_combat_music_clip;
		private AudioClip m_combat_music_outro_clip;
		private AudioClip m_combat_end_loop_clip;

		private float m_fade_time = 0.0f;
		private float m_fade_time_elapsed = 0.0f;
		private float m_fade_volume_end = 0.0f;
		private float m_fade_volume_start = 0.0f;
		private bool m_fading = false;

		#region UNITY_CALLS		
		void Awake()
		{
			if( m_self_reference != null ) { return; }
			m_self_reference = this;
			DontDestroyOnLoad( this.gameObject );
		}

		void Update()
		{
			if( m_fading )
			{
				m_fade_time_elapsed += Time.deltaTime;
				if( m_fade_time_elapsed >= m_fade_time )
				{
					m_fading = false;
					m_fade_time_elapsed = 0.0f;
					set_volume( E_Volume_Type.EVT_Master_Fade, m_fade_volume_end );
				}
				else
				{
					set_volume( E_Volume_Type.EVT_Master_Fade, Mathf.Lerp( m_fade_volume_start, m_fade_volume_end, m_fade_time_elapsed / m_fade_time ) );
				}
			}
		}
		#endregion

		public static Sound_Manager GS()
		{
			return m_self_reference;
		}

		public AudioMixerGroup get_sfx_audio_mixer_group()
		{
			return m_sfx_mixer_group;
		}

		#region VOLUME		
		/**
		* The -80dB case is the user setting the volume to its minimum. 
		* Should not have any noise even on the tenth of the first tick. That's accounted for by the minimum volume
		*/
		public float get_volume( E_Volume_Type type )
		{
			float cur_value = 0.0f;
			switch( type )
			{
			case E_Volume_Type.EVT_Master:
				m_master_mixer.GetFloat( C_MASTER_VOLUME, out cur_value );
				break;

			case E_Volume_Type.EVT_Music:
				m_master_mixer.GetFloat( C_MUSIC_VOLUME, out cur_value );
				break;

			case E_Volume_Type.EVT_SFX:
				m_master_mixer.GetFloat( C_SFX_VOLUME, out cur_value );
				break;

			case E_Volume_Type.EVT_Master_Fade:
				m_master_mixer.GetFloat( C_MASTER_FADE_VOLUME, out cur_value );
				break;
			}

			// As discussed, -80dB is the minimum audio level for no noise. Every value after is a logorithmic calculation
			if( cur_value <= C_MINIMUM_ATTENUATION ) { return 0.0f; }
			return Mathf.Max( C_MINIMUM_VOLUME, Mathf.Pow( 10.0f, cur_value / C_MIXER_ATTENUATION_SCALE ) );
		}

		/**
		* Get the new volume based on the linear sliders (0.0 ~ 1.0)
		*/
		public void set_volume( E_Volume_Type type, float value )
		{
			string type_name = string.Empty;
			switch( type )
			{
			case E_Volume_Type.EVT_Master:
				type_name = C_MASTER_VOLUME;
				break;
				
			case E_Volume_Type.EVT_Music:
				type_name = C_MUSIC_VOLUME;
				break;
				
			case E_Volume_Type.EVT_SFX:
				type_name = C_SFX_VOLUME;
				break;

			case E_Volume_Type.EVT_Master_Fade:
				type_name = C_MASTER_FADE_VOLUME;
				break;
			}

			/**
			* Anything less than minimum volume is accounted for as no noise in the mixer
			* This check needs to be here on the Manager because of the equation required for logorithmic calcuations in the mixer
			*/
			if( value < C_MINIMUM_VOLUME )
			{
				value = C_MINIMUM_ATTENUATION;
			}
			else
			{
				// Per the documentation, there needs to be this adjustment
				value = C_MIXER_ATTENUATION_SCALE * Mathf.Log10( value );
			}
			// Update that parameter on the audio mixer
			m_master_mixer.SetFloat( type_name, value );
		}

		public void set_fade_music( float fade_timer, float volume )
		{
			m_fade_time = fade_timer;
			m_fade_volume_start = get_volume( E_Volume_Type.EVT_Master_Fade );
			m_fade_volume_end = volume;
			m_fading = true;
		}
		#endregion

		public void play_music_clip( AudioClip clip )
		{
			if( !m_music_source.isPlaying ||
			    m_music_source.clip != clip )
			{
				stop_music();
				m_music_source.clip = clip;
				m_music_source.Play();
				set_fade_music( 0.1f, 1.0f );
			}
		}

		public void stop_music()
		{
			if( m_music_source.isPlaying )
			{
				m_music_source.Stop();
			}
		}

		public void play_ambient_clip( AudioClip clip )
		{
			if( !m_ambient_source.isPlaying ||
			    m_ambient_source.clip != clip )
			{
				m_ambient_source.Stop();
				m_ambient_source.clip = clip;
				m_ambient_source.Play();
			}
		}
		
		public void stop_ambient_sound()
		{
			if( m_ambient_source.isPlaying )
			{
				m_ambient_source.Stop();
			}
		}

		public AudioSource play_UI_SFX_clip( AudioClip clip )
		{
			if( check_sfx_clip_already_playing( clip ) )
			{
				return null;
			}
			// Sometimes, multiple sounds need to be played at the same time
			// In that case, there's an open source, all attached to Manager GameObject
			// This way, we just need to iterate through them and find a clip that can be overwritten
			// And to not create new audio sources every time we play a sound
			if( m_audio_sources == null )
			{
				m_audio_sources = new List<AudioSource>();
			}
			AudioSource source = null;
			for( int i = 0; i < m_audio_sources.Count; ++i )
			{
				if( !m_audio_sources[ i ].isPlaying )
				{
					source = m_audio_sources[ i ];
					break;
				}
			}
			if( source == null )
			{
				source = gameObject.AddComponent< AudioSource >();
				source.playOnAwake = false;
				m_audio_sources.Add( source );

				// Eh, I felt like this was needed and maybe we can make a lot of sounds later. might as well track it in the beginning
				add_new_sfx_audio_source( source );
				source.outputAudioMixerGroup = GS().get_sfx_audio_mixer_group();
			}

			source.clip = clip;
			source.Play();
			return source;
		}

		public bool check_sfx_clip_already_playing( AudioClip clip )
		{
			if( m_all_sfx_audio_sources != null )
			{
				foreach( AudioSource source in m_all_sfx_audio_sources )
				{
					if( source != null &&
					    source.clip == clip &&
					    source.isPlaying &&
					    source.time < 0.1f )
					{
						return true;
					}
				}
			}
			return false;
		}

		public void add_new_sfx_audio_source( AudioSource source )
		{
			if( m_all_sfx_audio_sources == null )
			{
				m_all_sfx_audio_sources = new List<AudioSource>();
			}
			m_all_sfx_audio_sources.Add( source );
		}

		public void clear_sfx_audio_sources()
		{
			m_all_sfx_audio_sources = null;
		}

		public void play_sfx_clip( E_Hellenica_Sounds sound_name )
		{
			AudioClip clip = get_clip( sound_name );
			if( clip != null )
			{
				if( m_sfx_source.clip != clip ||
				    ( !m_sfx_source.isPlaying ) )
				{
					m_sfx_source.clip = clip;
					m_sfx_source.Play();
				}
			}
		}

		AudioClip get_clip( E_Hellenica_Sounds sound_name )
		{
			foreach( Sound_Clip_Entry entry in m_sound_clip_entries )
			{
				if( entry.name == sound_name )
				{
					return entry.clip;
				}
			}
			return null;
		}

		public void set_combat_music_clip( AudioClip clip, AudioClip outro_clip )
		{
			m_combat_music_clip = clip;
			m_combat_music_outro_clip = outro_clip;
		}

		public void start_combat_music()
		{
			if( !m_music_source.isPlaying ||
			    m_music_source.clip != m_combat_music_clip )
			{
				stop_music();
				m_music_source.clip = m_combat_start_stinger;
				set_volume( E_Volume_Type.EVT_Master_Fade, 1.0f );
				m_music_source.Play();
				Invoke( "play_combat_music_clip", m_music_source.clip.length );
			}
		}

		public void start_combat_end_music( bool victory )
		{
			stop_music();
			if( victory )
			{
				m_music_source.clip = m_combat_victory_stinger;
				m_combat_end_loop_clip = m_combat_victory_loop;
			}
			else
			{
				m_music_source.clip = m_combat_fail_stinger;
				m_combat_end_loop_clip = m_combat_fail_loop;
			}
			m_music_source.Play();
			Invoke( "play_combat_end_loop_clip", m_music_source.clip.length );
		}

		private void play_combat_end_loop_clip()
		{
			play_music_clip( m_combat_end_loop_clip );
		}
		
		private void play_combat_music_clip()
		{
			stop_music();
			m_music_source.clip = m_combat_music_clip;
			m_music_source.Play();
		}

		public void play_combat_music_outro_clip()
		{
			if( m_combat_music_outro_clip != null )
			{
				stop_music();
				m_music_source.clip = m_combat_music_outro_clip;
				m_music_source.Play();
			}
		}

		public void play_default_combat_music()
		{
			play_music_clip( m_combat_music_clip );
		}

	}
}
