/*
 * Plays a projectile flight from the caster to the effect tile, preceded by a clip that processes
 * this effect's game logic. It registers dependencies for the caster at the start and for the
 * effect tile at target_impact_time. Without a caster, only the logic clip and the tile dependency
 * are produced.
 */
using N_combat_path;
using UnityEngine;

//-----------------------------------------------------------------------------
//
//-----------------------------------------------------------------------------
[AddComponentMenu( "Game/Effects/Fire Projectile Effect" )]
public class Fire_Projectile_Effect : Effect
{
	//-----------------------------------------------------------------------------
	//
	//-----------------------------------------------------------------------------
	public override N_application.Timeline get_effect_timeline( Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
	{
		N_application.Timeline timeline = new N_application.Timeline();
		timeline.add_clip( 0, new Process_Game_Logic_Clip( this, source_actor, ability_target_position, effect_position ) );

		if( source_actor != null )
		{
			dependencies.add_specific_actor_dependency( 0, source_actor, source_actor.get_position() );
		}

		// The flight starts once the logic clip has finished.
		int move_clip_time = timeline.get_duration();
		// Without a caster, the tile dependency falls at this same moment.
		int target_impact_time = move_clip_time;
		if( source_actor != null )
		{
			Move_Projectile_Model_Clip projectile_model_clip = new Move_Projectile_Model_Clip( m_projectile_particle, source_actor.get_position(), effect_position , m_projectile_speed, m_projectile_height_ratio_to_travel_distance );
			projectile_model_clip.set_source_offset(source_actor.get_model().get_projectile_exit_offset());
			timeline.add_clip( move_clip_time, projectile_model_clip );
			// Achievement for firing down from a large height
			if( m_check_for_nephele_achievement )
			{
				// Positive when the caster is above the target. For example, heights 12 and 2 give
				// 10, which meets the threshold below.
				int height_diff = Base_Level.GS().get_height( source_actor.get_position() ) - Base_Level.GS().get_height( effect_position );
				if( height_diff >= 10 )
				{
					timeline.add_clip( move_clip_time, new Set_Achievement_Clip( N_game.Game_Achievements.E_Combat_Event.ECE_Challenge_Nephele ) );
				}
			}

			// Replaced by the flight clip's own duration when a caster exists.
			target_impact_time = projectile_model_clip.get_duration();
		}
		Actor target = Base_Level.GS().get_inhabitant( effect_position );
		// The effect tile is locked whether or not anyone stands on it; an occupant gets an
		// actor-specific dependency instead of an empty one.
		if( target != null )
		{
			dependencies.add_specific_actor_dependency( target_impact_time, target, effect_position );
		}
		else
		{
			dependencies.add_empty_dependency( target_impact_time, effect_position );
		}

		return timeline;
	}

	//+----------------------+
	//| Private Declarations |
	//+----------------------+
	[SerializeField] private E_Particle_Type m_projectile_particle;
	[SerializeField] private float m_projectile_speed;
	[SerializeField] private float m_projectile_height_ratio_to_travel_distance;
	/// <summary>
	/// When set, a shot fired downward by a height difference of at least 10 also adds an
	/// achievement clip.
	/// </summary>
	[SerializeField] private bool m_check_for_nephele_achievement;
};
