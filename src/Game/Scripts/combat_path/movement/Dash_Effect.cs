/*
 * Moves the source actor in a straight run of tiles toward a position and reports that move to the
 * combat path. get_dash_path builds the tile path from the actor's current position by stepping in
 * one fixed direction. get_effect_timeline turns that path into a move clip. At each tile's
 * arrival time it adds a position clip, a dependency entry, a position-sequence event, any nested
 * effect for an actor standing there and any entry-triggered gadget timelines. The query overrides
 * report that only the source actor is affected and that position and facing always change, and
 * they forward damage and healing to the nested effect.
 */
using System.Collections.Generic;
using N_extensions;
using N_game;
using UnityEngine;

//-----------------------------------------------------------------------------
//
//-----------------------------------------------------------------------------
namespace N_combat_path
{
	public class Dash_Effect : Effect
	{
		/// <summary>
		/// To_Target ends the path on the target tile; Adjacent_To_Target drops that last tile so
		/// the actor stops one step short.
		/// </summary>
		public enum E_Dash_Type
		{
			To_Target,
			Adjacent_To_Target
		}

		//-----------------------------------------------------------------------------
		// get_effect_timeline
		//-----------------------------------------------------------------------------
		public override N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
		{
			N_application.Timeline timeline = new N_application.Timeline();
			// The path leads to effect_position, while ability_target_position is only passed on
			// to the nested effect.
			Path path = get_dash_path( source_actor, effect_position, m_dash_type );

			// Claims the source actor at its starting tile from time zero, before any per-tile
			// entries.
			dependencies.add_specific_actor_dependency( 0, source_actor, source_actor.get_position() );
			Move_Actor_Model_Clip move_clip = new Move_Actor_Model_Clip( source_actor, path, true, Move_Actor_Model_Clip.E_Move_Type.EMT_Dash );
			// m_dash_speed overrides the clip's movement speed, which in turn fixes the arrival
			// times read below.
			move_clip.set_speed_override( m_dash_speed, 1.0f );

			timeline.add_clip( 0, move_clip );

			// Starts at 1 because index 0 is the starting tile. Each pass handles the step from
			// position i-1 to i, so a four-tile path gives three steps.
			for( int i = 1; i < path.m_positions.Count; ++i )
			{
				Game_Position source_pos = path.m_positions[ i - 1 ];
				Game_Position target_pos = path.m_positions[ i ];
				// All entries for this tile are placed at the moment the moving model reaches it.
				int time = move_clip.get_time_at_tile( target_pos );

				// An actor on the tile being entered gets a dependency at that time. When a nested
				// effect is set, that effect's timeline is also added, with this tile as its
				// effect position. An empty tile gets an empty dependency instead.
				Actor target = Base_Level.GS().get_inhabitant( target_pos );
				if( target != null )
				{
					dependencies.add_specific_actor_dependency( time, target, target_pos );
					if( m_effect_to_apply_to_inhabitants_passed != null )
					{
						N_application.Timeline effect_timeline = m_effect_to_apply_to_inhabitants_passed.get_effect_timeline( source_actor, ability_target_position, target_pos, ref position_sequence, ref dependencies );
						timeline.add_timeline( time, effect_timeline );
					}
				}
				else
				{
					dependencies.add_empty_dependency( time, target_pos );
				}

				// The final flag is true only for the last tile of the path.
				timeline.add_clip( time, new Set_Position_Clip( source_actor, target_pos, i == path.m_positions.Count - 1 ) );

				// Records each one-tile step in the position sequence shared with the caller.
				position_sequence.add_event( time, source_actor, source_pos, target_pos );

				// Gadgets are checked on every tile entered, including the last. Only those
				// triggered on entry add their timelines, at the same arrival time, and a null
				// list is treated like no gadgets.
				List<Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position( target_pos );
				if( gadgets != null && gadgets.Count > 0 )
				{
					foreach( Gadget gadget in gadgets )
					{
						if( gadget.is_triggered_on_entry() )
						{
							timeline.add_timeline( time, gadget.get_effect_timeline() );
						}
					}
				}
			}

			return timeline;
		}

		//-----------------------------------------------------------------------------
		// modifies_actor_position
		//-----------------------------------------------------------------------------
		public override bool modifies_actor_position( Actor source_actor, Game_Position effect_position )
		{
			// True for any input, so inside a Combo_Effect a dash answers position and facing
			// queries unless an earlier child claims them.
			return true;
		}

		//-----------------------------------------------------------------------------
		// modifies_actor_facing
		//-----------------------------------------------------------------------------
		public override bool modifies_actor_facing( Actor source_actor, Game_Position effect_position )
		{
			return true;
		}

		//-----------------------------------------------------------------------------
		// get_effect_damage
		//-----------------------------------------------------------------------------
		public override int get_effect_damage( Actor source_actor )
		{
			if( m_effect_to_apply_to_inhabitants_passed != null )
			{
				// Reports one application of the nested effect, even though the timeline may apply
				// it to several actors passed on the way.
				return m_effect_to_apply_to_inhabitants_passed.get_effect_damage( source_actor );
			}
			return 0;
		}

		//-----------------------------------------------------------------------------
		// get_effect_healing
		//-----------------------------------------------------------------------------
		public override int get_effect_healing( Actor source_actor )
		{
			if( m_effect_to_apply_to_inhabitants_passed != null )
			{
				return m_effect_to_apply_to_inhabitants_passed.get_effect_healing( source_actor );
			}
			return 0;
		}

		//-----------------------------------------------------------------------------
		// get_affected_actors
		//-----------------------------------------------------------------------------
		public override List<Actor> get_affected_actors( Actor source_actor, Game_Position target_position, Game_Position effect_position )
		{
			// Only the dasher is listed; actors passed on the way are not included.
			List<Actor> affected_actors = new List<Actor>( 1 );
			affected_actors.Add( source_actor );
			return affected_actors;
		}

		//-----------------------------------------------------------------------------
		// get_result_position_for_actor
		//-----------------------------------------------------------------------------
		public override Game_Position get_result_position_for_actor( Actor actor, Actor source_actor, Game_Position target_position )
		{
			// Recomputes the path to report the dasher's final tile; other actors keep their
			// position through the base method.
			if( actor == source_actor )
			{
				Path path = get_dash_path( source_actor, target_position, m_dash_type );
				return path.get_last_position();
			}
			return base.get_result_position_for_actor( actor, source_actor, target_position );
		}

		//-----------------------------------------------------------------------------
		// get_result_facing_for_actor
		//-----------------------------------------------------------------------------
		public override E_Direction get_result_facing_for_actor( Actor actor, Actor source_actor, Game_Position source_position, Game_Position target_position )
		{
			if( actor == source_actor )
			{
				// Faces the dasher along the direction from source_position to target_position.
				return Base_Level.get_direction_to_position( source_position, target_position );
			}
			return base.get_result_facing_for_actor( actor, source_actor, source_position, target_position );
		}

		//-----------------------------------------------------------------------------
		// get_dash_path
		//-----------------------------------------------------------------------------
		public static Path get_dash_path( Actor source_actor, Game_Position target_position, E_Dash_Type dash_type )
		{
			// The direction is fixed once from the start, so every step uses the same heading.
			E_Direction direction = Base_Level.get_direction_to_position( source_actor.get_position(), target_position );
			Path path = new Path( source_actor.get_position() );
			// Ends only once a step lands exactly on target_position. Example: with the target
			// three tiles away and each step returning the next tile in line, the path is start,
			// +1, +2, target.
			while( path.get_last_position() != target_position )
			{
				Game_Position next_position = Base_Level.GS().get_closest_valid_adjacent_position( path.get_last_position(), direction );
				path.add_position( next_position );
			}

			if( dash_type == E_Dash_Type.Adjacent_To_Target )
			{
				// Drops the target tile, so in that example the dash ends at +2.
				path.remove_last_position();
			}

			return path;
		}

		//+----------------------+
		//| Private Declarations |
		//+----------------------+
		[SerializeField] private E_Dash_Type m_dash_type;
		[SerializeField] private float m_dash_speed;
		/// <summary>
		/// Optional. When null, passed actors only get dependencies, and the dash reports 0 damage
		/// and healing.
		/// </summary>
		[SerializeField] private Effect m_effect_to_apply_to_inhabitants_passed;
	}
}
