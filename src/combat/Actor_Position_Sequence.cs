/*
 * Keeps a time-ordered list of actor moves, each a time, an actor, a source and a destination
 * position, and answers queries by replaying that list from its start. Events are inserted so that
 * times never decrease, and each query relies on that order to stop at the first event later than
 * the time asked about. Occupancy at a position is rebuilt by adding actors that arrive there and
 * removing actors that leave it. The search helpers then step forward event by event until an
 * occupancy rule starts to hold or stops holding. Whole sequences can be merged in with a time
 * offset.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

public class Actor_Position_Sequence
{
  /// <summary>
  /// Held in nondecreasing time order; events with equal times keep the order in which they were
  /// added.
  /// </summary>
  private List<Actor_Position_Event> m_event_list;

  public Actor_Position_Sequence()
  {
    m_event_list = new List<Actor_Position_Event>();
  }

  public int get_event_count()
  {
    return m_event_list.Count;
  }

  /// <summary>
  /// Returns one entry per event, so an actor that moves three times appears three times; the
  /// result is empty when there are no events.
  /// </summary>
  public List<Actor> get_involved_actors()
  {
    List<Actor> return_value = new List<Actor>();

    foreach(Actor_Position_Event event_data in m_event_list)
    {
      return_value.Add(event_data.actor);
    }

    return return_value;
  }

  public void add_event(int time, Actor actor, N_combat_path.Game_Position source, N_combat_path.Game_Position destination)
  {
    Actor_Position_Event event_data = new Actor_Position_Event(time, actor, source, destination);

    // Find place to insert event so that it stays in chronological order.
    bool inserted = false;
    // The strict comparison puts a new event after existing ones with the same time, e.g. adding
    // time 3 to times [1,3,3,5] inserts at index 3, just before the 5.
    for(int i = 0; i < m_event_list.Count; i++)
    {
      if(m_event_list[i].time > event_data.time)
      {
        m_event_list.Insert(i, event_data);
        inserted = true;
        break;
      }
    }

    if(!inserted)
    {
      // This is latest event or the list is empty.
      m_event_list.Add(event_data);
    }
  }

  /// <summary>
  /// Each copied event is shifted by the given time, e.g. time 10 with events at 0 and 2 adds
  /// events at 10 and 12, each placed in order by add_event.
  /// </summary>
  public void add_sequence(int time, Actor_Position_Sequence sequence)
  {
    foreach(Actor_Position_Event event_data in sequence.m_event_list)
    {
      add_event(time + event_data.time, event_data.actor, event_data.source, event_data.destination);
    }
  }

  /// <summary>
  /// Replays events up to and including the given time; an event whose source and destination are
  /// both this position takes the second branch and adds the actor.
  /// </summary>
  public List<Actor> get_actors_at_time_at_position(int time, N_combat_path.Game_Position position)
  {
    List<Actor> actors = new List<Actor>();

		foreach(Actor_Position_Event event_data in m_event_list)
		{
			if(event_data.time <= time)
			{
				if(event_data.source == position && event_data.destination != position)
				{
					actors.Remove(event_data.actor);
				}
				else if(event_data.destination == position)
				{
					actors.Add(event_data.actor);
				}
			}
			else
			{
				// Safe to stop here because every later event has a later time.
				break;
			}
		}

    return actors;
  }

  /// <summary>
  /// Returns the destination of the actor's last event at or before the given time, or INVALID if
  /// the actor has no such event.
  /// </summary>
  public N_combat_path.Game_Position get_actor_position_at_time(Actor actor, int time)
  {
    N_combat_path.Game_Position position = N_combat_path.Game_Position.INVALID;

		foreach(Actor_Position_Event event_data in m_event_list)
		{
			if(event_data.time <= time)
			{
				if(event_data.actor == actor)
        {
          position = event_data.destination;
				}
			}
			else
			{
				break;
			}
		}

    return position;
  }

  /// <summary>
  /// The four wrappers ending in _at_position pass true, so they find the first time the rule holds
  /// at the position.
  /// </summary>
  public int find_earliest_empty_or_specific_actor_at_position(int search_start_time, Actor actor, N_combat_path.Game_Position position)
  {
    return find_earliest_occupant_constraint_at_position(search_start_time, Timeline_Dependency_List.E_Dependency_Type.EDT_empty_or_specific_actor, actor, position, true);
  }

  public int find_earliest_empty_at_position(int search_start_time, N_combat_path.Game_Position position)
  {
    return find_earliest_occupant_constraint_at_position(search_start_time, Timeline_Dependency_List.E_Dependency_Type.EDT_empty, null, position, true);
  }

  public int find_earliest_empty_or_ally_at_position(int search_start_time, Actor actor, N_combat_path.Game_Position position)
  {
    return find_earliest_occupant_constraint_at_position(search_start_time, Timeline_Dependency_List.E_Dependency_Type.EDT_empty_or_ally, actor, position, true);
  }

  public int find_earliest_actor_at_position(int search_start_time, Actor actor, N_combat_path.Game_Position position)
  {
    return find_earliest_occupant_constraint_at_position(search_start_time, Timeline_Dependency_List.E_Dependency_Type.EDT_specific_actor, actor, position, true);
  }

  /// <summary>
  /// The four _conflict wrappers pass false, so they find the first time the rule stops holding.
  /// </summary>
  public int find_earliest_empty_or_specific_actor_conflict(int search_start_time, Actor actor, N_combat_path.Game_Position position)
  {
    return find_earliest_occupant_constraint_at_position(search_start_time, Timeline_Dependency_List.E_Dependency_Type.EDT_empty_or_specific_actor, actor, position, false);
  }

  public int find_earliest_empty_conflict(int search_start_time, N_combat_path.Game_Position position)
  {
    return find_earliest_occupant_constraint_at_position(search_start_time, Timeline_Dependency_List.E_Dependency_Type.EDT_empty, null, position, false);
  }

  public int find_earliest_empty_or_ally_conflict(int search_start_time, Actor actor, N_combat_path.Game_Position position)
  {
    return find_earliest_occupant_constraint_at_position(search_start_time, Timeline_Dependency_List.E_Dependency_Type.EDT_empty_or_ally, actor, position, false);
  }

  public int find_earliest_specific_actor_conflict(int search_start_time, Actor actor, N_combat_path.Game_Position position)
  {
    return find_earliest_occupant_constraint_at_position(search_start_time, Timeline_Dependency_List.E_Dependency_Type.EDT_specific_actor, actor, position, false);
  }

  /// <summary>
  /// Works in two phases: it first rebuilds the occupants at search_start_time, then applies later
  /// events one at a time until the rule's result equals the desired value. It returns
  /// search_start_time if the rule already matches, and returns the last applied event's time if
  /// the list runs out first. Example: the position is empty at time 0, A arrives at 4 and leaves
  /// at 7; an empty conflict search from 0 applies the arrival, records 4, sees the rule fail and
  /// returns 4.
  /// </summary>
  private int find_earliest_occupant_constraint_at_position(int search_start_time, Timeline_Dependency_List.E_Dependency_Type type, Actor constraint_actor, N_combat_path.Game_Position position, bool desired_constraint_satisfaction)
  {
    List<Actor> occupants = new List<Actor>();
    int event_index;

// Find what's in the search position at start time.
    for(event_index = 0; event_index < m_event_list.Count && m_event_list[event_index].time <= search_start_time; event_index++)
    {
      if(m_event_list[event_index].source == position && m_event_list[event_index].destination != position)
      {
        occupants.Remove(m_event_list[event_index].actor);
      }
      else if(m_event_list[event_index].destination == position)
      {
        occupants.Add(m_event_list[event_index].actor);
      }
    }

    int earliest_non_constraint_time = search_start_time;

    // Move through timeline until the constraint hits.
    while(event_index < m_event_list.Count && test_occupant_constraint(type, occupants, constraint_actor) != desired_constraint_satisfaction)
    {
      if(m_event_list[event_index].source == position && m_event_list[event_index].destination != position)
      {
        occupants.Remove(m_event_list[event_index].actor);
      }
      else if(m_event_list[event_index].destination == position)
      {
        occupants.Add(m_event_list[event_index].actor);
      }

      earliest_non_constraint_time = m_event_list[event_index].time;
      event_index++;
    }

    return earliest_non_constraint_time;
  }

  /// <summary>
  /// Evaluates one occupancy rule against the current occupant list; constraint_actor is null for
  /// the plain empty rule, which does not use it.
  /// </summary>
  private bool test_occupant_constraint(Timeline_Dependency_List.E_Dependency_Type type, List<Actor> occupant_list, Actor constraint_actor)
  {
    int count = occupant_list.Count;
    bool constraint_satisfied = false;

    switch(type)
    {
      case Timeline_Dependency_List.E_Dependency_Type.EDT_specific_actor:
        // Needs exactly one occupant, and it must be the given actor, so an empty position fails
        // this rule.
        constraint_satisfied = count == 1 && occupant_list[0] == constraint_actor;
        break;

      case Timeline_Dependency_List.E_Dependency_Type.EDT_empty_or_ally:
        bool has_enemies = false;
        for(int i = 0; i < occupant_list.Count; i++)
        {
          // Each occupant is asked whether it is an ally of constraint_actor; the first one that
          // is not stops the loop.
          if(!occupant_list[i].is_ally(constraint_actor))
          {
            has_enemies = true;
            break;
          }
        }
        constraint_satisfied = count == 0 || !has_enemies;
        break;

      case Timeline_Dependency_List.E_Dependency_Type.EDT_empty:
        constraint_satisfied = count == 0;
        break;

      case Timeline_Dependency_List.E_Dependency_Type.EDT_empty_or_specific_actor:
        // Reuses the two simpler rules, so either an empty position or the given actor alone
        // satisfies it.
        constraint_satisfied = test_occupant_constraint(Timeline_Dependency_List.E_Dependency_Type.EDT_empty, occupant_list, constraint_actor) || test_occupant_constraint(Timeline_Dependency_List.E_Dependency_Type.EDT_specific_actor, occupant_list, constraint_actor);
        break;
    }

    return constraint_satisfied;
  }

  /// <summary>
  /// Produces a header line followed by one bracketed line per event, showing time, actor name and
  /// source -&gt; destination.
  /// </summary>
  public override string ToString()
  {
    string destination = "POSS:\n";
    foreach(Actor_Position_Event dependency_event in m_event_list)
    {
      destination += " [ ";
      destination += dependency_event.time;
      destination += " ";
      destination += dependency_event.actor.get_name();
      destination += " ";
      destination += dependency_event.source;
      destination += " -> ";
      destination += dependency_event.destination;
      destination += " ]\n";
    }
    return destination;
  }

  /// <summary>
  /// A value type, so the list stores copies and add_sequence reads the fields of each copy.
  /// </summary>
  struct Actor_Position_Event
  {
    public int time;
    public Actor actor;
    public N_combat_path.Game_Position source;
    public N_combat_path.Game_Position destination;

    public Actor_Position_Event(int time, Actor actor, N_combat_path.Game_Position source, N_combat_path.Game_Position destination)
    {
      this.time = time;
      this.actor = actor;
      this.source = source;
      this.destination = destination;
    }
  };

  /// <summary>
  /// The Conditional attribute removes calls to this method from builds without the DEBUG symbol.
  /// </summary>
  [Conditional("DEBUG")]
  public void DEBUG_verify_actor_position_continuity()
  {
    Dictionary<Actor, N_combat_path.Game_Position> actor_positions = new Dictionary<Actor, N_combat_path.Game_Position>();

    // Tracks each actor's last destination and compares it with the source of that actor's next
    // event; an actor's first event is only recorded.
    foreach(Actor_Position_Event event_data in m_event_list)
    {
      if(actor_positions.ContainsKey(event_data.actor))
      {
        if(actor_positions[event_data.actor] != event_data.source)
        {
          // HELP: getting the same actor to two places at once.
          // RESPONSE: Actor_Position_Sequence.add_event is not implemented correctly, or someone is messing with stuff in a sneaky way.
        }

        actor_positions[event_data.actor] = event_data.destination;
      }
      else
      {
        actor_positions[event_data.actor] = event_data.destination;
      }
    }
  }
}
