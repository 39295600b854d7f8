/*
 * Keeps a time-ordered list of position requirements, each saying that at some offset from a start
 * time a board position must hold a specific actor, be empty, or hold only the owner's allies. It
 * checks that list against an Actor_Position_Sequence. Every add method goes through
 * add_dependency, which keeps the list sorted by offset. find_earliest_dependency_conflict reports
 * the first failure for one start time, while find_earliest_satisfaction_time moves the start time
 * forward until all dependencies hold at once.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Timeline_Dependency_List
{
  /// <summary>
  /// EDT_specific_actor needs exactly one occupant, that actor. EDT_empty_or_ally fails only if
  /// some occupant is not an ally of the owner. EDT_empty needs no occupants.
  /// EDT_empty_or_specific_actor passes when the position is empty or its lone occupant is the
  /// given actor.
  /// </summary>
  public enum E_Dependency_Type
  {
    EDT_specific_actor,
    EDT_empty_or_ally,
    EDT_empty,
    EDT_empty_or_specific_actor
  }

	/// <summary>
	/// Times are offsets added to the start time given to the search methods, not absolute times.
	/// </summary>
	private List<Timeline_Dependency> m_dependencies;

  public Timeline_Dependency_List()
  {
		m_dependencies = new List<Timeline_Dependency>();
	}

  /// <summary>
  /// Returns each distinct non-null specific_actor in order of first appearance. Both actor kinds
  /// contribute; the empty and ally kinds store null and are skipped.
  /// </summary>
  public List<Actor> get_actor_dependencies()
  {
    List<Actor> return_value = new List<Actor>();

    foreach(Timeline_Dependency k_dependency in m_dependencies)
    {
      // Find dependencies that are specific actors.
      Actor k_actor = k_dependency.specific_actor;

      // Make sure the specific actor is valid and has not already been added to the list.
      if(k_actor != null && !return_value.Contains(k_actor))
      {
        return_value.Add(k_actor);
      }
    }

    return return_value;
  }

  public void add_specific_actor_dependency(int time, Actor actor, N_combat_path.Game_Position position)
  {
    add_dependency(time, E_Dependency_Type.EDT_specific_actor, actor, position);
  }

  public void add_empty_or_ally_dependency(int time, N_combat_path.Game_Position position)
  {
    // No actor is stored because the ally test uses the owner passed to the search methods.
    add_dependency(time, E_Dependency_Type.EDT_empty_or_ally, null, position);
  }

  public void add_empty_dependency(int time, N_combat_path.Game_Position position)
  {
    add_dependency(time, E_Dependency_Type.EDT_empty, null, position);
  }

  public void add_empty_or_specific_actor_dependency(int time, Actor actor, N_combat_path.Game_Position position)
  {
    add_dependency(time, E_Dependency_Type.EDT_empty_or_specific_actor, actor, position);
  }

  /// <summary>
  /// Copies every entry of list with its offset shifted by time, so an entry at 2 added with time 5
  /// lands at 7.
  /// </summary>
  public void add_dependency_list(int time, Timeline_Dependency_List list)
  {
		foreach(Timeline_Dependency event_data in list.m_dependencies)
		{
      add_dependency(time + event_data.time, event_data.type, event_data.specific_actor, event_data.position);
		}
  }

  /// <summary>
  /// Tests dependencies in time order at search_start_time plus each offset and returns true at the
  /// first failure. It returns false when all hold and leaves time_next_satisfied untouched.
  /// </summary>
  public bool find_earliest_dependency_conflict(int search_start_time, Actor owner, Actor_Position_Sequence position_sequence, ref int time_next_satisfied)
  {
    bool conflict = false;

		foreach(Timeline_Dependency dependency in m_dependencies)
		{
      int dependency_test_time = search_start_time + dependency.time;

      List<Actor> occupants = position_sequence.get_actors_at_time_at_position(dependency_test_time, dependency.position);
      int current_satisfaction_time = 0;

      if(dependency.type == E_Dependency_Type.EDT_specific_actor)
      {
        if(!(occupants.Count == 1 && occupants[0] == dependency.specific_actor))
        {
          conflict = true;
          // This sequence search starts at time 0, not at the test time.
          current_satisfaction_time = position_sequence.find_earliest_specific_actor_conflict(0, dependency.specific_actor, dependency.position);
        }
      }
      else if(dependency.type == E_Dependency_Type.EDT_empty_or_ally)
      {
        bool has_enemies = false;
        for(int i = 0; i < occupants.Count; i++)
        {
          if(!owner.is_ally(occupants[i]))
          {
            has_enemies = true;
            break;
          }
        }
        // An empty position, or one holding only allies, passes.
        if(!(occupants.Count == 0 || !has_enemies))
        {
          conflict = true;
          current_satisfaction_time = position_sequence.find_earliest_empty_or_ally_conflict(0, owner, dependency.position);
        }
      }
      else if(dependency.type == E_Dependency_Type.EDT_empty)
      {
        if(occupants.Count != 0)
        {
          conflict = true;
          current_satisfaction_time = position_sequence.find_earliest_empty_conflict(0, dependency.position);
        }
      }
      else if(dependency.type == E_Dependency_Type.EDT_empty_or_specific_actor)
      {
        if(!(occupants.Count == 0 || (occupants.Count == 1 && occupants[0] == dependency.specific_actor)))
        {
          conflict = true;
          current_satisfaction_time = position_sequence.find_earliest_empty_or_specific_actor_conflict(0, dependency.specific_actor, dependency.position);
        }
      }

      if(conflict)
      {
        // The offset minus the sequence result plus one, so offset 4 with a result of 1 gives 4.
        time_next_satisfied = dependency.time-current_satisfaction_time+1;
        return true;
      }
		}

    return false;
  }

  // This is a search for the earliest satisfaction time, NOT delay calculation.
  public int find_earliest_satisfaction_time(int search_start_time, Actor owner, Actor_Position_Sequence position_sequence)
  {
    // Each pass tests the candidate against every dependency. At the first failure, the sequence
    // says when that position next satisfies it, and the candidate shifts so that this offset
    // lands there. The method returns the first candidate that passes everything, or int.MaxValue
    // when no later time exists.
    int earliest_satisfaction_time = search_start_time;

    bool satisfaction_found = false;
    while(!satisfaction_found)
    {
      bool unsatisfied_dependency = false;

      foreach(Timeline_Dependency dependency in m_dependencies)
      {
		    int dependency_test_time = earliest_satisfaction_time + dependency.time;
        List<Actor> occupants = position_sequence.get_actors_at_time_at_position(dependency_test_time, dependency.position);

        int satisfaction_time = dependency_test_time;
        if(dependency.type == E_Dependency_Type.EDT_specific_actor)
        {
          if(occupants.Count != 1 || occupants[0] != dependency.specific_actor)
          {
            unsatisfied_dependency = true;
            satisfaction_time = position_sequence.find_earliest_actor_at_position(dependency_test_time, dependency.specific_actor, dependency.position);
          }
        }
        else if(dependency.type == E_Dependency_Type.EDT_empty_or_ally)
        {
          bool has_enemies = false;
          for(int i = 0; i < occupants.Count; i++)
          {
            if(!owner.is_ally(occupants[i]))
            {
              has_enemies = true;
              break;
            }
          }
          if(occupants.Count != 0 && has_enemies)
          {
            unsatisfied_dependency = true;
            satisfaction_time = position_sequence.find_earliest_empty_or_ally_at_position(dependency_test_time, owner, dependency.position);
          }
        }
        else if(dependency.type == E_Dependency_Type.EDT_empty)
        {
          if(occupants.Count != 0)
          {
            unsatisfied_dependency = true;
            satisfaction_time = position_sequence.find_earliest_empty_at_position(dependency_test_time, dependency.position);
          }
        }
        else if(dependency.type == E_Dependency_Type.EDT_empty_or_specific_actor && occupants.Count != 0)
        {
          if(occupants.Count != 1 || occupants[0] != dependency.specific_actor)
          {
            unsatisfied_dependency = true;
            satisfaction_time = position_sequence.find_earliest_empty_or_specific_actor_at_position(dependency_test_time, dependency.specific_actor, dependency.position);
          }
        }

        if(unsatisfied_dependency)
        {
          // If the answer is not past the test time, the candidate would not advance and the loop
          // would never end.
          if(satisfaction_time <= dependency_test_time)
          {
            // No later time in the sequence satisfies this dependency.
            return int.MaxValue;
          }
          // With offset 3, candidate 10 and sequence answer 17, the new candidate is 14. The break
          // restarts from the first dependency, because moving the start can break ones that held
          // before.
          earliest_satisfaction_time = satisfaction_time - dependency.time;
          break;
        }
      }

      if(!unsatisfied_dependency)
      {
        satisfaction_found = true;
      }
    }

    return earliest_satisfaction_time;
  }

  public override string ToString()
  {
    // Writes each entry as offset, type, actor name or NONE, and position, one bracketed entry per
    // line.
    string destination = "DEPS:\n";
    foreach(Timeline_Dependency dependency in m_dependencies)
    {
      destination += " [ ";
      destination += dependency.time;
      destination += " ";
      destination += dependency.type;
      destination += " ";
      destination += (dependency.specific_actor != null) ? dependency.specific_actor.get_name() : "NONE";
      destination += " ";
      destination += dependency.position;
      destination += " ]\n";
    }
    return destination;
  }

  private void add_dependency(int time, E_Dependency_Type type, Actor specific_actor, N_combat_path.Game_Position position)
  {
    Timeline_Dependency dependency = new Timeline_Dependency(time, type, specific_actor, position);

    // Find place to insert dependency so that timeline stays in chronological order.
    bool inserted = false;
    // Inserts before the first strictly later entry, so entries with equal times keep the order
    // they were added in.
    for(int i = 0; i < m_dependencies.Count; i++)
    {
      if(m_dependencies[i].time > dependency.time)
      {
        m_dependencies.Insert(i, dependency);
        inserted = true;
        break;
      }
    }

    if(!inserted)
    {
      // This is latest event or the list is empty.
      m_dependencies.Add(dependency);
    }
  }

  /// <summary>
  /// A value type, so entries are copied into and out of the list. Its fields are only set by the
  /// constructor here.
  /// </summary>
  private struct Timeline_Dependency
  {
    public int time;
    public E_Dependency_Type type;
    public Actor specific_actor;
    public N_combat_path.Game_Position position;

    public Timeline_Dependency(int time, E_Dependency_Type type, Actor specific_actor, N_combat_path.Game_Position position)
    {
      this.time = time;
      this.type = type;
      this.specific_actor = specific_actor;
      this.position = position;
    }
  };
}
