/*
 * Dashes the caster along a path to the target tile and tosses each actor standing on that path
 * backward onto an earlier path tile. It builds the animation timeline, actor dependencies and
 * position events for the whole move. get_tossed_actors collects the path's occupants in path
 * order, and the timeline builder walks the path tile by tile, pairing the k-th tossed actor with
 * path tile k; get_result_position_for_actor uses the same rule to predict final positions. Along
 * the way it nests the damage effect at lift-off, fall damage and entry-triggered gadgets at each
 * landing, and entry gadgets on every tile the caster enters. Actor positions are moved only while
 * sub-timelines are built and are put back before the loop continues.
 */
using System.Collections.Generic;
using N_combat_path;
using UnityEngine;

//-----------------------------------------------------------------------------
//
//-----------------------------------------------------------------------------
namespace N_combat_path
{
	public class Dash_Toss_Effect : Effect
	{
		//-----------------------------------------------------------------------------
		// get_effect_timeline
		//-----------------------------------------------------------------------------
		public override N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
		{
			N_application.Timeline timeline = new N_application.Timeline();
			Game_Position source = source_actor.get_position();
			// The dash path is computed again inside get_tossed_actors, and the toss matching
			// below assumes both calls return the same tiles.
			Path path = Dash_Effect.get_dash_path( source_actor, ability_target_position, Dash_Effect.E_Dash_Type.To_Target );

			dependencies.add_specific_actor_dependency( 0, source_actor, source );
			Move_Actor_Model_Clip move_clip = new Move_Actor_Model_Clip( source_actor, path, true, Move_Actor_Model_Clip.E_Move_Type.EMT_Dash );
			move_clip.set_speed_override( m_speed, 1.0f );

			timeline.add_clip( 0, move_clip );

			List<Actor> tossed_actors = get_tossed_actors( source_actor, ability_target_position );

			int toss_index = 0;
			// Starts at 1 because each step moves from path tile i-1 to tile i; time is when the
			// caster model reaches tile i.
			for( int i = 1; i < path.m_positions.Count; ++i )
			{
				Game_Position source_pos = path.m_positions[ i - 1 ];
				Game_Position target_pos = path.m_positions[ i ];
				int time = move_clip.get_time_at_tile( target_pos );

				// Occupants are matched in path order, so only the next unmatched tossed actor is
				// compared. Matches happen on distinct tiles, so toss_index is always below i and
				// the landing tile lies behind the actor on the path.
				if( toss_index < tossed_actors.Count && tossed_actors[ toss_index ] == Base_Level.GS().get_inhabitant( target_pos ) )
				{
					Actor target = tossed_actors[ toss_index ];
					Game_Position new_pos = target_pos;
					// Example: for path S, P1, P2, P3 with actors on P1 and P3, the first lands on
					// S (index 0) and the second on P1 (index 1), a tile the first actor has just
					// left.
					Game_Position landing_pos = path.m_positions[ toss_index ];

					dependencies.add_specific_actor_dependency( time, target, new_pos );

					if( m_damage_effect != null )
					{
						// The damage sub-timeline receives the outer position sequence and
						// dependency list by reference, so its entries go straight into them. It
						// is placed at the moment the caster reaches the tile.
						N_application.Timeline on_lift_off_timeline = m_damage_effect.get_effect_timeline( source_actor, new_pos, new_pos, ref position_sequence, ref dependencies );
						timeline.add_timeline( time, on_lift_off_timeline );
					}

					Jump_Actor_Model_Clip dash_jump_clip = new Jump_Actor_Model_Clip( target, new_pos, landing_pos, Jump_Actor_Model_Clip.E_Jump_Type.EJT_Normal, m_horizontal_speed, m_height_ratio_to_travel_distance );

					timeline.add_clip( time, dash_jump_clip );

					// Landing moment: the jump starts at time and runs for its own duration.
					int old_pos_time = time + dash_jump_clip.get_duration();

					timeline.add_clip( old_pos_time, new Set_Position_Clip( target, landing_pos, true ) );

					position_sequence.add_event( old_pos_time, target, new_pos, landing_pos );

					// The target sits on its landing tile only while fall damage and landing
					// gadgets are evaluated; it is returned to new_pos below, so its position is
					// unchanged on return.
					target.set_position( landing_pos );

					if( m_effect_on_fall != null )
					{
						// Fall damage is computed from the fall effect's base damage and the move
						// from new_pos to landing_pos; a result of zero or less adds no landing
						// timeline.
						int falling_damage = Base_Level.GS().calculate_fall_damage( m_effect_on_fall.get_effect_damage( target ), new_pos, landing_pos, 0 );
						if( falling_damage > 0 )
						{
							N_application.Timeline on_landing_timeline = m_effect_on_fall.get_damage_override_effect_timeline( source_actor, landing_pos, (uint)falling_damage );
							timeline.add_timeline( old_pos_time, on_landing_timeline );
						}
					}

					List<Gadget> landing_gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position( landing_pos );
					if( landing_gadgets != null && landing_gadgets.Count > 0 )
					{
						foreach( Gadget gadget in landing_gadgets )
						{
							if( gadget.is_triggered_on_entry() )
							{
								timeline.add_timeline( old_pos_time, gadget.get_effect_timeline() );
							}
						}
					}

					target.set_position( new_pos );
					++toss_index;
				}
				else
				{
					dependencies.add_empty_dependency( time, target_pos );
				}

				// Every step moves the caster one tile; the flag passed here is true only for the
				// final tile.
				timeline.add_clip( time, new Set_Position_Clip( source_actor, target_pos, i == path.m_positions.Count - 1 ) );

				position_sequence.add_event( time, source_actor, source_pos, target_pos );

				// Same temporary-move pattern as for tossed actors: the caster stands on the tile
				// while entry gadgets are queried, then returns to its start tile.
				source_actor.set_position( target_pos );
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
				source_actor.set_position( source );
			}

			return timeline;
		}

		//-----------------------------------------------------------------------------
		// modifies_actor_position
		//-----------------------------------------------------------------------------
		public override bool modifies_actor_position( Actor source_actor, Game_Position effect_position )
		{
			return true;
		}

		//-----------------------------------------------------------------------------
		// get_affected_actors
		//-----------------------------------------------------------------------------
		public override List<Actor> get_affected_actors( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position )
		{
			List<Actor> affected_actors = new List<Actor>();
			affected_actors.Add( source_actor );
			affected_actors.AddRange( get_tossed_actors( source_actor, ability_target_position ) );
			return affected_actors;
		}

		//-----------------------------------------------------------------------------
		// get_result_position_for_actor
		//-----------------------------------------------------------------------------
		public override Game_Position get_result_position_for_actor( Actor actor, Actor source_actor, Game_Position ability_target_position )
		{
			if( actor == source_actor )
			{
				// The caster ends on the targeted tile itself.
				return ability_target_position;
			}

			int toss_index = 0;
			Path path = Dash_Effect.get_dash_path( source_actor, ability_target_position, Dash_Effect.E_Dash_Type.To_Target );
			foreach( Actor tossed_actor in get_tossed_actors( source_actor, ability_target_position ) )
			{
				if( tossed_actor == actor )
				{
					// The k-th tossed actor lands on path tile k, matching the timeline builder.
					return path.m_positions[ toss_index ];
				}
				++toss_index;
			}

			// Returned for any actor that is neither the caster nor an occupant of the path.
			return Game_Position.INVALID;
		}

		//-----------------------------------------------------------------------------
		// get_effect_damage_type
		//-----------------------------------------------------------------------------
		public override E_Damage_Type get_effect_damage_type()
		{
			if( m_damage_effect != null )
			{
				return m_damage_effect.get_effect_damage_type();
			}
			return base.get_effect_damage_type();
		}

		//-----------------------------------------------------------------------------
		// get_effect_damage
		//-----------------------------------------------------------------------------
		public override int get_effect_damage( Actor source_actor )
		{
			if( m_damage_effect != null )
			{
				return m_damage_effect.get_effect_damage( source_actor );
			}
			return base.get_effect_damage( source_actor );
		}

		//-----------------------------------------------------------------------------
		// get_tossed_actors
		//-----------------------------------------------------------------------------
		private List<Actor> get_tossed_actors( Actor source_actor, Game_Position ability_target_position )
		{
			List<Actor> tossed_actors = new List<Actor>();
			Path path = Dash_Effect.get_dash_path( source_actor, ability_target_position, Dash_Effect.E_Dash_Type.To_Target );
			foreach( Game_Position pos in path.m_positions )
			{
				// The caster's own tile is skipped so it never tosses itself; every other occupied
				// tile adds its inhabitant in path order.
				if( pos == source_actor.get_position() )
				{
					continue;
				}
				Actor target = Base_Level.GS().get_inhabitant( pos );
				if( target != null )
				{
					tossed_actors.Add( target );
				}
			}
			return tossed_actors;
		}

		//+----------------------+
		//| Private Declarations |
		//+----------------------+
		[SerializeField] private float m_speed;
		[SerializeField] private float m_horizontal_speed;
		/// <summary>
		/// Passed to each toss jump clip together with m_horizontal_speed.
		/// </summary>
		[SerializeField] private float m_height_ratio_to_travel_distance;
		/// <summary>
		/// Optional effect nested at each lift-off; it also supplies the damage type and amount
		/// this effect reports.
		/// </summary>
		[SerializeField] private Effect m_damage_effect;
		/// <summary>
		/// Optional; its base damage feeds the fall-damage calculation at each landing.
		/// </summary>
		[SerializeField] private General_Damage_Effect m_effect_on_fall;
	}
}
