/*
 * Records a checkpoint on the combat path when the effect is processed, using a timeline that
 * holds the source actor at its current tile and runs that processing at time zero.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
//
//-----------------------------------------------------------------------------
[AddComponentMenu( "Game/Effects/Checkpoint Effect" )]
public class Checkpoint_Effect : Effect
{
	//-----------------------------------------------------------------------------
	//
	//-----------------------------------------------------------------------------
	public override bool process( Actor source_actor, N_combat_path.Game_Position ability_target_tile, N_combat_path.Game_Position effect_tile )
	{
		// The base call returns false and its result is not used.
		base.process( source_actor, ability_target_tile, effect_tile );

		// m_checkpoint is passed on as set on the component.
		Combat_Path.GS().track_checkpoint( m_checkpoint );

		return false;
	}

	public override N_application.Timeline get_effect_timeline( Actor source_actor, N_combat_path.Game_Position ability_target_tile, N_combat_path.Game_Position effect_tile,
		ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies )
	{
		N_application.Timeline timeline = new N_application.Timeline();

		// Unlike the base timeline, this one also claims the source actor at its position from
		// time zero.
		dependencies.add_specific_actor_dependency( 0, source_actor, source_actor.get_position() );
		timeline.add_clip( 0, new N_combat_path.Process_Game_Logic_Clip( this, source_actor, ability_target_tile, effect_tile ) );

		return timeline;
	}

	//+----------------------+
	//| Private Declarations |
	//+----------------------+
	[SerializeField] private string m_checkpoint;
};
