/*
 * Walks the affected object's Actor along a pathfound route from m_start_position to
 * m_end_position as an event that can be scrubbed along the timeline. FireEvent picks a movement
 * ability, loosens its travel rules, runs an A* search and wraps the resulting path in a
 * Move_Actor_Model_Clip, whose length in milliseconds becomes the Duration in seconds.
 * ProcessEvent plays the span between the previous and the current 0–1 fraction, and EndEvent
 * exits the clip and commits the end position. UndoEvent, which StopEvent also calls, puts the
 * model and actor back at the start and drops the path and clip. fix_up remaps both positions
 * through a function supplied by the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using WellFired;
using N_combat_path;

[USequencerFriendlyName("Move Actor")]
[USequencerEvent("Hellenica/Actors/Move Actor")]
public class Move_Actor_Event : USEventBase
{
    [SerializeField] private Game_Position m_start_position;
    [SerializeField] private Game_Position m_end_position;
    /// <summary>
    /// When set, this replaces the ability that FireEvent would otherwise pick from the character
    /// definition.
    /// </summary>
    [SerializeField] private Ability_Info m_movement_ability_override;

    private Path m_movement_path;
    private Move_Actor_Model_Clip m_move_actor_model_clip;
    private float m_current_playback_time;

    public Move_Actor_Event()
    {
        this.FireOnSkip = true;
    }

    public override void FireEvent()
    {
        Actor v_actor = this.AffectedObject.GetComponent<Actor>();
        if(v_actor != null)
        {
            // The ability is the override if one is set, otherwise the first required ability,
            // otherwise the first entry of the primary ability set.
            Ability_Info v_movement_ability = m_movement_ability_override;
            if(v_movement_ability == null)
            {
                List<Ability_Info> v_required_abilities = v_actor.get_character_definition().get_required_abilities();
                // If there are no required abilities, use the first ability of the primary ability set
                if(v_required_abilities == null || v_required_abilities.Count < 1)
                {
                    v_required_abilities = new List<Ability_Info>(v_actor.get_character_definition().get_primary_ability_set(false));
                }
                v_movement_ability = v_required_abilities[0];
            }

            // The travel rules are loosened so the search ignores whether the actor may move or be
            // moved, whether the cells can be inhabited, and any actor standing on them.
            Movement_Package.Travel_Params v_travel = v_movement_ability.get_ability(v_actor).get_targeting_params();
            v_travel.requires_source_can_move = false;
            v_travel.requires_source_can_be_moved = false;
            v_travel.requires_inhabitable_path = false;
            v_travel.ignore_inhabitant = true;

            Pathfind_Query v_pathfind_query = new Pathfind_Query(v_actor, v_travel);
            // If the search returns null, no clip is made and Duration keeps its earlier value, so
            // ProcessEvent only records the raw elapsed time.
            m_movement_path = Pathfind.GS().a_star_search( m_start_position, m_end_position, v_pathfind_query);

            if(m_movement_path != null)
            {
                m_move_actor_model_clip = new Move_Actor_Model_Clip(v_actor, m_movement_path, true, Move_Actor_Model_Clip.E_Move_Type.EMT_Normal_Movement);
                this.Duration = m_move_actor_model_clip.get_duration() / 1000.0f;
                // on_enter runs once here and is paired with on_exit in EndEvent.
                m_move_actor_model_clip.on_enter();
            }
        }
        m_current_playback_time = 0.0f;
    }

    public override void ProcessEvent(float time_since_fire_event)
    {
        float v_normalized_playback_time = time_since_fire_event;
        if(m_move_actor_model_clip != null)
        {
            float v_duration = m_move_actor_model_clip.get_duration() / 1000.0f;
            // For example, a 2000 ms clip at 0.5 s elapsed gives a fraction of 0.25, and anything
            // past 2 s clamps to 1.
            v_normalized_playback_time = Mathf.Clamp(time_since_fire_event / v_duration, 0.0f, 1.0f);

            float v_start_time = 0.0f;
            float v_end_time = 0.0f;
            // When scrubbing backwards the endpoints are swapped, so the clip always receives the
            // lower fraction first.
            if(v_normalized_playback_time < m_current_playback_time)
            {
                v_start_time = v_normalized_playback_time;
                v_end_time = m_current_playback_time;
            }
            else
            {
                v_start_time = m_current_playback_time;
                v_end_time = v_normalized_playback_time;
            }

            m_move_actor_model_clip.process(v_start_time, v_end_time);
        }
        m_current_playback_time = v_normalized_playback_time;
    }

    public override void EndEvent()
    {
        if(m_move_actor_model_clip != null)
        {
            m_move_actor_model_clip.on_exit();
        }

        Actor v_actor = this.AffectedObject.GetComponent<Actor>();
        if(v_actor != null)
        {
            v_actor.set_position(m_end_position);
            // The end position is both set and committed, whereas UndoEvent only sets the start
            // position.
            v_actor.commit_position_change(true);
        }
    }

    public override void StopEvent()
    {
        UndoEvent();
    }
   
    public override void UndoEvent()
    {
        Actor v_actor = this.AffectedObject.GetComponent<Actor>();
        if(v_actor != null)
        {
            Actor_Model v_model = v_actor.get_model();
            if(v_model != null)
            {
                v_model.set_position(Base_Level.GS().get_world_position(m_start_position));
            }
            v_actor.set_position(m_start_position);
        }

        // Clearing both references leaves ProcessEvent doing nothing until the next FireEvent.
        m_move_actor_model_clip = null;
        m_movement_path = null;
    }

	/// <summary>
	/// Applies fixup_func to the start and then the end, replacing the serialized values; the path
	/// is rebuilt only on the next FireEvent.
	/// </summary>
	public void fix_up(System.Func<Game_Position, Game_Position> fixup_func)
	{
		m_start_position = fixup_func(m_start_position);
		m_end_position = fixup_func(m_end_position);
	}
}
