/*
 * An asset describing which tiles an area ability affects.
 * get_potential_effect_tiles_for_area_target first gathers anchor positions: every living actor on
 * an allowed team and every gadget of an allowed kind when global targeting is enabled, otherwise
 * just the chosen target tile. It then places the relative coordinate pattern, rotated to the cast
 * direction, around each anchor. From each resulting column it keeps every valid, targetable
 * position whose height lies within the allowed rise and drop. Duplicates are not removed, so
 * overlapping placements can return the same tile more than once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using N_combat_path;

public class Target_Pattern : ScriptableObject
{
  [SerializeField]
  private bool m_target_actors_globally;
  [SerializeField]
  private List<E_team> m_allowed_global_actor_teams;

  [SerializeField]
  private bool m_target_gadgets_globally;
  [SerializeField]
  private List<N_combat_path.Gadget_Info> m_allowed_global_gadget_infos;

  [SerializeField]
  private Vector2[] m_relative_target_coordinates;
  [SerializeField]
  private int m_allowable_height;
  [SerializeField]
  private int m_allowable_depth;
  [SerializeField]
  private bool m_test_height_relative_to_source_actor;

  // Functionality
  public List<Game_Position> get_potential_effect_tiles_for_area_target(Game_Position source_position, Game_Position original_target_position, E_Direction cast_direction)
  {
    List<Game_Position> potential_positions = new List<Game_Position>();
    if(m_target_actors_globally == true) {
      foreach(Actor _actor in Combat_Path.GS().get_actor_list()) {
        if(_actor.is_alive() == true && m_allowed_global_actor_teams != null && m_allowed_global_actor_teams.Contains(_actor.get_team()) == true) {
          potential_positions.Add(_actor.get_position());
        }
      }
    }

    if(m_target_gadgets_globally == true) {
      foreach(Gadget_Info _gadget_info in m_allowed_global_gadget_infos) {
        foreach(N_combat_path.Gadget _gadget in Combat_Path.GS().get_gadget_controller().get_gadgets_for_gadget_info(_gadget_info)) {
          potential_positions.Add(_gadget.get_position());
        }
      }
    }

    // Falls back to the chosen target only when neither global option is set; with a global option
    // set and nothing matched, the result is empty.
    if(potential_positions.Count == 0 && m_target_actors_globally == false && m_target_gadgets_globally == false) {
      potential_positions.Add(original_target_position);
    }

    List<Game_Position> retVal = new List<Game_Position>();
    foreach(Game_Position _potential_position in potential_positions) {
      int origin_height = Base_Level.GS().get_height(_potential_position);
      // Heights are measured from the anchor's own height unless the pattern is set to measure
      // from the caster's tile.
      if(get_should_test_height_relative_to_source_actor() == true) {
        origin_height = Base_Level.GS().get_height(source_position);
      }

      int target_count = get_position_count();
      for(int target_index = 0; target_index < target_count; target_index++) {
        // The anchor is offset by one rotated pattern entry; the column scan below then finds the
        // valid heights at that spot.
        Game_Position _test_position = Game_Position.unsafe_add(_potential_position, get_relative_target_position(target_index, cast_direction));

        List<Game_Position> valid_positions_in_column = Base_Level.GS().get_valid_positions_in_column(_test_position);
        foreach(Game_Position _test_vertical_position in valid_positions_in_column) {
          if(Base_Level.GS().is_valid_position(_test_vertical_position) == true
          && Base_Level.GS().get_is_targetable(_test_vertical_position) == true) {
            int test_height = Base_Level.GS().get_height(_test_vertical_position);
            // Window check: an origin height of 3 with allowable height 2 and depth 1 accepts
            // heights 2 through 5.
            if(test_height - origin_height <= get_allowable_height()
            && test_height - origin_height >= -1*get_allowable_depth()) {
              retVal.Add(_test_vertical_position);
            }
          }
        }
      }
    }

    return retVal;
  }

  // Helpers
  private int get_position_count()
  {
    return(m_relative_target_coordinates.Length);
  }

  private Vector3 get_relative_target_position(int index, E_Direction facing_direction)
  {
    Vector2 relative_coordinates = m_relative_target_coordinates[index];
    Vector2 adjusted_direct_coordinates = Vector2.zero;
    // Rotates the pattern from its Up orientation. Left maps (x, y) to (−y, x), Down to (−x, −y),
    // Right to (y, −x). A forward entry (0, 1) becomes (−1, 0) facing Left and (1, 0) facing
    // Right. Any other direction falls to default and is treated as Up.
    switch(facing_direction) {
      case E_Direction.Up:
      default:
        adjusted_direct_coordinates = relative_coordinates;
      break;
      case E_Direction.Left:
        adjusted_direct_coordinates.x = -relative_coordinates.y;
        adjusted_direct_coordinates.y = relative_coordinates.x;
      break;
      case E_Direction.Down:
        adjusted_direct_coordinates.x = -relative_coordinates.x;
        adjusted_direct_coordinates.y = -relative_coordinates.y;
      break;
      case E_Direction.Right:
        adjusted_direct_coordinates.x = relative_coordinates.y;
        adjusted_direct_coordinates.y = -relative_coordinates.x;
      break;
    }

    // The pattern's y becomes the z axis; the vertical offset is always zero because heights come
    // from the column scan.
    return(new Vector3(adjusted_direct_coordinates.x, 0, adjusted_direct_coordinates.y));
  }

  private int get_allowable_height()
  {
    return(m_allowable_height);
  }

  private int get_allowable_depth()
  {
    return(m_allowable_depth);
  }

  private bool get_should_test_height_relative_to_source_actor()
  {
    return(m_test_height_relative_to_source_actor);
  }
};
