/*
 * Plays sound effects from animation events. play_clip reuses an idle AudioSource on this object,
 * or adds one when every source is busy, so overlapping clips each get their own source; the other
 * two methods pass the clip or sound id straight to Sound_Manager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace N_game
{
    public class Sound_Manager_Anim_Event_Helper : MonoBehaviour
    {
        public void play_clip(AudioClip clip)
        {
            // Check if the clip is already playing. Assuming this suggests multiple events with the same placement
            if (Sound_Manager.GS().check_sfx_clip_already_playing(clip))
            {
                return;
            }

            // Create sources as necessary
            if (m_audio_sources == null)
            {
                m_audio_sources = new List<AudioSource>();
            }
            AudioSource audio_source = null;
            // Takes the first source not playing. The list only grows, so sources are reused and
            // never removed.
            for (int i = 0; i < m_audio_sources.Count; ++i)
            {
                if (!m_audio_sources[i].isPlaying)
                {
                    audio_source = m_audio_sources[i];
                    break;
                }
            }

            if (audio_source == null)
            {
                // A new source is registered with Sound_Manager and routed to its SFX mixer group
                // before its first Play.
                audio_source = gameObject.AddComponent<AudioSource>();
                audio_source.playOnAwake = false;
                m_audio_sources.Add(audio_source);
                Sound_Manager.GS().add_new_sfx_audio_source(audio_source);
                audio_source.outputAudioMixerGroup = Sound_Manager.GS().get_sfx_audio_mixer_group();
            }

            audio_source.clip = clip;
            audio_source.Play();
        }

        public void play_UI_clip(AudioClip clip)
        {
            Sound_Manager.GS().play_UI_SFX_clip(clip);
        }

        public void play_sound(E_Hellenica_Sounds sound_name)
        {
            Sound_Manager.GS().play_sfx_clip(sound_name);
        }

        private List<AudioSource> m_audio_sources;
    }
}
