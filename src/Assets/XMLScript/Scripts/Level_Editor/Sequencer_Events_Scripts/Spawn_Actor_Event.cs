/*
 * Sequencer event that places a named actor at a stored game position and facing. At play time the
 * id may first be swapped for the first detail-specific entry whose attribute and value are set in
 * the detail manager, and it is cleared when a required ally has not been acquired; a missing or
 * dead actor is then spawned by id. In edit mode the id is used as stored, and only an existing
 * actor is moved.
 */
using System;
using UnityEngine;
using N_combat_path;
using WellFired;

[USequencerEvent("Hellenica/Actors/Spawn Actor")]
[USequencerFriendlyName("Spawn Actor")]
[USequencerEventHideDuration]
public class Spawn_Actor_Event : USEventBase
{
	// spawn tags
	[SerializeField] private string m_actor_id;
	[SerializeField] private Game_Position m_spawn_position;
    [SerializeField] private E_Direction m_facing;

    /****************************************** Detail-specific data ***********************************/
    [Serializable]
    class Detail_Specific_Actor
    {
        public string attribute;
        public string value;
        public string actor_id;
    }

    /// <summary>
    /// Checked in array order, so the first entry whose detail is set wins.
    /// </summary>
    [SerializeField] private Detail_Specific_Actor[] m_detail_specific_actor_data;
    /***************************************************************************************************/
    /***************************************** Ally Requirements *******************************************/
    [SerializeField] private N_player_progress_data.Player_Progress_Data.E_Ally m_ally_requirement = N_player_progress_data.Player_Progress_Data.E_Ally.EA_INVALID;
    /***************************************************************************************************/
	
    public Spawn_Actor_Event( )
    {
        FireOnSkip     = true;
    }
	
    public override void FireEvent( )
    {
        string id = m_actor_id;

        if (Application.isPlaying) {
          if( m_detail_specific_actor_data != null && m_detail_specific_actor_data.Length > 0 )
          {
            // override this data if we have any details set that target this
            foreach( Detail_Specific_Actor detail_actor in m_detail_specific_actor_data )
            {
              if( N_dialogue_resolution.dialogue_resolution_system.GS( ).get_detail_manager( ).is_detail_set( detail_actor.attribute, detail_actor.value ) )
              {
                id = detail_actor.actor_id;
                break;
              }
            }
          }

          if (m_ally_requirement != N_player_progress_data.Player_Progress_Data.E_Ally.EA_INVALID
            && !N_player_progress_data.Player_Progress_Data.get_active ().has_acquired_allies (m_ally_requirement))
          {
            // An empty id skips everything below, so nothing is moved or spawned when the ally is
            // missing.
            id = string.Empty;
          }
        }

        if (!string.IsNullOrEmpty(id))
		{
            Actor spawned_actor = Combat_Path.GS().find_actor_by_name(id);

            // if we are in a real play session, spawn a clone of the actor instead of just moving what's there
            if (Application.isPlaying)
            {
                // An actor that is found but not alive is replaced by a fresh spawn rather than
                // repositioned.
                if (spawned_actor == null || !spawned_actor.is_alive())
                {
                    if (!string.IsNullOrEmpty(id))
                    {
                        spawned_actor = Combat_Path.GS().spawn_actor(id);
                    }
                }
            }

            if( spawned_actor != null )
            {
                // Runs for both found and newly spawned actors; in edit mode a failed lookup
                // leaves the scene unchanged.
                spawned_actor.set_position( m_spawn_position );
                spawned_actor.commit_position_change( is_final_position: true );
                spawned_actor.set_facing( m_facing );
            }
	  }
	}
	
    public override void ProcessEvent( float time_since_fire_event )
    {
    }

    /// <summary>
    /// Replaces the stored spawn position with the result of the given function applied to it; the
    /// returned value is not checked.
    /// </summary>
    public void fix_up( Func<Game_Position, Game_Position> fixup_func )
    {
        m_spawn_position = fixup_func( m_spawn_position );
    }
}
