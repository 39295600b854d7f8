/*
 * Marks the objective satisfied on winning the final combat point unless a forbidden event
 * happened earlier. Each Restricted_Event describes one forbidden damage or death event through
 * optional team, source, target, effect and backstab filters. The two event handlers set a flag in
 * slot 0 when any rule of the matching type has all its filters pass, and notify_combat_won checks
 * that flag.
 */
using System.Collections.Generic;
using UnityEngine;
using N_combat_path;
using N_game;

namespace N_combat_path{
public class Win_Without_Objective_Data : Objective_Data{

  /// <summary>
  /// Describes one forbidden-event rule edited in the inspector. A null or empty list, an INVALID
  /// team or a false backstab flag leaves that filter open.
  /// </summary>
  [System.Serializable]
  public class Restricted_Event{
    public enum E_Type{
      ET_INVALID = -1,

      ET_Damage_Dealt,
      ET_Actor_Died,
      ET_COUNT,
    }

    /// <summary>
    /// While this stays at ET_INVALID, the rule matches neither damage nor death events.
    /// </summary>
    [SerializeField] public Restricted_Event.E_Type type = Restricted_Event.E_Type.ET_INVALID;
    [SerializeField] public E_team target_team = E_team.INVALID;
    [SerializeField] public List<Character_Definition> restricted_sources;
    [SerializeField] public List<Character_Definition> restricted_targets;
    [SerializeField] public List<Effect> restricted_effects;
    [SerializeField] public bool should_restrict_backstabs;
  }

  private const int C_RESTRICTED_EVENT_COUNT_INDEX = 0;

  [SerializeField] private Restricted_Event[] m_restricted_events;

  public Win_Without_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_RESTRICTED_EVENT_COUNT_INDEX] = 0;
  }

  public override void notify_damage_dealt(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_damage_dealt e){
    bool conflict = false;

    // Each failing filter moves on to the next rule through continue. A rule whose filters all
    // pass is a match and ends the search.
    foreach(Restricted_Event event_data in m_restricted_events){
      if(event_data.type == Restricted_Event.E_Type.ET_Damage_Dealt){
        //need a team constraint.
        if(event_data.target_team != E_team.INVALID && event_data.target_team != e.target.get_team()){
          continue;
        }

        //need a source constraint.
        if(event_data.restricted_sources != null && event_data.restricted_sources.Count > 0 && (e.source == null || !event_data.restricted_sources.Contains(e.source.get_character_definition()))){
          continue;
        }

        //need a target constraint.
        if(event_data.restricted_targets != null && event_data.restricted_targets.Count > 0 && !event_data.restricted_targets.Contains(e.target.get_character_definition())){
          continue;
        }

        //need an effect constraint.
        if(event_data.restricted_effects != null && event_data.restricted_effects.Count > 0 && !event_data.restricted_effects.Contains(e.effect)){
          continue;
        }

        //need a backstab constraint.
        if(event_data.should_restrict_backstabs && !e.is_backstab){
          continue;
        }

        conflict = true;
        break;
      }
    }

    if(conflict){
      // Nothing here resets the flag; only initialize_buffer clears it, so one forbidden hit
      // blocks satisfaction until then. For example, a damage rule with target team player and
      // empty lists matches any damage to a player actor.
      buffer.ints[C_RESTRICTED_EVENT_COUNT_INDEX] = 1;
    }
  }

  public override void notify_actor_died(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_actor_died e){
    bool conflict = false;
    foreach(Restricted_Event event_data in m_restricted_events){
      if(event_data.type == Restricted_Event.E_Type.ET_Actor_Died){
        //need a team constraint.
        if(event_data.target_team != E_team.INVALID && event_data.target_team != e.target.get_team()){
          continue;
        }

        //need a source constraint.
        if(event_data.restricted_sources != null && event_data.restricted_sources.Count > 0 && (e.source == null || !event_data.restricted_sources.Contains(e.source.get_character_definition()))){
          continue;
        }

        //need a target constraint.
        if(event_data.restricted_targets != null && event_data.restricted_targets.Count > 0 && !event_data.restricted_targets.Contains(e.target.get_character_definition())){
          continue;
        }

        //need an effect constraint.
        if(event_data.restricted_effects != null && event_data.restricted_effects.Count > 0 && !event_data.restricted_effects.Contains(e.kill_effect)){
          continue;
        }

        //need a backstab constraint.
        if(event_data.should_restrict_backstabs && !e.is_backstab){
          continue;
        }

        conflict = true;
        break;
      }
    }

    if(conflict){
      buffer.ints[C_RESTRICTED_EVENT_COUNT_INDEX] = 1;
    }
  }

  public override void notify_combat_won(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_combat_won e){
    if(e.is_final_cp && buffer.ints[C_RESTRICTED_EVENT_COUNT_INDEX] == 0){
      buffer.is_satisfied = true;
    }
  }

} // class Win_Without_Objective_Data

} // namespace N_combat_path
