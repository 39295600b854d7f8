/*
 * Owns every running cutscene sequence. play_sequence instantiates a sequence prefab as a child
 * and queues it. Update starts newly queued sequences, switches the camera to cinematic mode, and
 * collects and destroys the ones that have completed. Combat camera mode is restored once the last
 * sequence is removed. After a pause, playback resumes on its own once no dialogue or tutorial
 * slide is open, unless the pause asked to wait for resume_active_sequences.
 */
using UnityEngine;
using System.Collections.Generic;
using WellFired;

using N_combat_path;

public class Sequence_Controller : MonoBehaviour
{
  private List<USSequencer> m_active_sequences;
  private List<USSequencer> m_removal_list;

  private static Sequence_Controller m_self_reference;

  private E_Playback_State m_playback_state;
  /// <summary>
  /// While true, Update does not resume a paused playback; only resume_active_sequences clears it.
  /// </summary>
  private bool m_is_awaiting_signal;
  
  //
  // Static Function
  //
  // Initialization
  private void Awake()
  {
    // The lists exist only after Awake, so the other members need Awake to have run; GS returns
    // null before then.
    m_self_reference = this; 
    m_active_sequences = new List<USSequencer>();
    m_removal_list = new List<USSequencer>();
  }

  public static Sequence_Controller GS()
  {
    return(m_self_reference);
  }

  //
  // Mutators
  //
  public void play_sequence(USSequencer sequence_prefab)
  {
    USSequencer sequence_instance = Instantiate(sequence_prefab, Vector3.zero, Quaternion.identity) as USSequencer;
    sequence_instance.transform.parent = transform;
    m_active_sequences.Add(sequence_instance);
  }

  public void pause_active_sequences(bool wait_for_signal = false)
  {
    foreach(USSequencer _sequence in m_active_sequences) {
      _sequence.Pause();
    }
    m_playback_state = E_Playback_State.EPS_Paused;
    m_is_awaiting_signal = wait_for_signal;
  }

  public void resume_active_sequences()
  {
    foreach(USSequencer _sequence in m_active_sequences) {
      _sequence.Play();
    }
    m_playback_state = E_Playback_State.EPS_Playing;
    m_is_awaiting_signal = false;
  }

  //
  // Accessors
  //
  public bool has_active_sequence()
  {
    return(m_active_sequences.Count > 0);
  }

  //
  // Update
  //
  private void Update()
  {
    if(has_active_sequence() == true) {
      // The state starts at EPS_Playing, the enum's first value, so this automatic resume only
      // follows a call to pause_active_sequences.
      if(m_playback_state == E_Playback_State.EPS_Paused 
      && Prototype_GUI.GS().is_dialogue_active() == false 
      && Tutorial_System.GS().is_slide_open() == false 
      && m_is_awaiting_signal == false) {
        resume_active_sequences();
      }
      foreach(USSequencer _sequence in m_active_sequences) {
        // A sequence starts on the first Update after play_sequence, and each start sets the
        // camera to cinematic again.
        if(_sequence.HasSequenceBeenStarted == false) {
          _sequence.Play();
          Camera_Controller.GS().set_camera_mode(Camera_Controller.E_Camera_Mode.ECM_Cinematic);
        }
        else if(_sequence.IsComplete == true) {
          // Finished sequences are collected here and removed after the loop, because removing
          // from m_active_sequences while iterating it would throw.
          m_removal_list.Add(_sequence);
        }
      }

      if(m_removal_list.Count > 0) {
        foreach(USSequencer _sequence in m_removal_list) {
          m_active_sequences.Remove(_sequence);
          DestroyImmediate(_sequence.gameObject);
        }

        m_removal_list.Clear();

        // Combat mode comes back only when this removal empties the active list.
        if(has_active_sequence() == false) {
          Camera_Controller.GS().set_camera_mode(Camera_Controller.E_Camera_Mode.ECM_Combat);
        }
      }
    }
  }

  private enum E_Playback_State
  {
    EPS_Playing,
    EPS_Paused
  };
};
