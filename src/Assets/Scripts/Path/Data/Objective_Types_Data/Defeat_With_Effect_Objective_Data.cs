/*
 * Counts enemy NPC deaths that pass every configured filter: kill effect, killer character, victim
 * character, victim group membership and backstab. The objective is satisfied once the count
 * reaches the configured enemy total. Each filter is skipped when it is left empty or false, so
 * with every filter empty, each enemy death counts.
 */
using System.Collections.Generic;
using UnityEngine;
using N_game;

namespace N_combat_path{
public class Defeat_With_Effect_Objective_Data : Objective_Data{
  private const int C_CURRENT_DEFEATED_ENEMY_COUNT_INDEX = 0;
  private const int C_TOTAL_ENEMY_COUNT_INDEX = 1;

  [SerializeField] private int m_enemy_count;
  [SerializeField] private List<Effect> m_constraint_effects;
  [SerializeField] private List<Character_Definition> m_source_actor_constraints;
  [SerializeField] private List<Character_Definition> m_target_actor_constraints;
  /// <summary>
  /// Holds a group name that is looked up through Combat_Path.GS().find_actors_by_group. A null or
  /// empty name turns the group filter off.
  /// </summary>
  [SerializeField] private string m_target_actor_group_constraint;
  [SerializeField] private bool m_backstab_constraint;

  public Defeat_With_Effect_Objective_Data(){
  }

  public override void initialize_buffer(ref Objective_Instance_Buffer buffer){
    buffer.ints[C_CURRENT_DEFEATED_ENEMY_COUNT_INDEX] = 0;
    buffer.ints[C_TOTAL_ENEMY_COUNT_INDEX] = m_enemy_count;
  }

  public override void notify_actor_died(ref Objective_Instance_Buffer buffer, ref Event_Listener.event_actor_died e){
    if(!buffer.is_satisfied){
      //We're only concerned about units on the enemy team dying.
      //  It gets confusing otherwise.
      if(e.target.get_team() == E_team.enemy_npc){
        bool conflict = false;

        if((m_constraint_effects.Count > 0) && (!m_constraint_effects.Contains(e.kill_effect))){
          conflict = true;
        }

        if(m_source_actor_constraints.Count > 0){
          if(e.source == null || !m_source_actor_constraints.Contains(e.source.get_character_definition())){
            conflict = true;
          }
        }

        if((m_target_actor_constraints.Count > 0) && (!m_target_actor_constraints.Contains(e.target.get_character_definition()))){
          conflict = true;
        }

        if(!string.IsNullOrEmpty(m_target_actor_group_constraint)){
          // The group is fetched again for each death, so membership is judged at the moment of
          // death.
          List<Actor> actors = Combat_Path.GS().find_actors_by_group(m_target_actor_group_constraint);
          if(!actors.Contains(e.target)){
            conflict = true;
          }
        }

        if(m_backstab_constraint && !e.is_backstab){
          conflict = true;
        }

        if(!conflict){
          buffer.ints[C_CURRENT_DEFEATED_ENEMY_COUNT_INDEX]++;

          // The count is compared against the serialized m_enemy_count directly. With a count of
          // 3, the third accepted death satisfies it, and a count of 0 or less is never reached.
          if(buffer.ints[C_CURRENT_DEFEATED_ENEMY_COUNT_INDEX] == m_enemy_count){
            buffer.is_satisfied = true;
          }
        }
      }
    }
  }

} // class Defeat_With_Effect_Objective_Data

} // namespace N_combat_path
