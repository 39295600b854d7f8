/*
 * Runs one actor's AI turn as a coroutine. generate_fate_step stores the given fate step, and when
 * active it resets and initializes the behavior, runs the behavior's processing if the actor can
 * move or act, and then copies its ability and move targets into the step. When inactive, the
 * step's move target is the actor's current position. The behavior is cloned from a prefab in
 * Awake or supplied later, and it is destroyed with this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using N_game;
using N_combat_path;

public class Ai : MonoBehaviour
{
	[SerializeField] private N_combat_path.Ai_Behavior m_behavior_prefab;

	private N_combat_path.Ai_Behavior m_behavior;
	
	private Actor m_actor;
	
	private N_combat_path.Combat_Fate.fate_step m_fate_step;
	
	[SerializeField] private bool m_is_active = true;
	
	public IEnumerator generate_fate_step( N_combat_path.Combat_Fate.fate_step step )
	{
		m_fate_step = step;
		
		if ( m_is_active )
		{
			m_behavior.reset();
			// Initialization is awaited to completion before processing starts.
			yield return StartCoroutine( m_behavior.initialize() );
			//----------------
			// You can only move or act if you're not pinned.
			//
			if ( m_actor.can_move() || m_actor.can_take_action() )
			{
				yield return StartCoroutine( m_behavior.process() );
			}
			// Ability and ability position are written only for a valid target; otherwise the step
			// keeps the ability values it arrived with.
			if ( m_behavior.get_ability_target() != N_combat_path.Game_Position.INVALID )
			{
				m_fate_step.set_ability( m_behavior.get_ability_info() );
				m_fate_step.set_target_ability_position( m_behavior.get_ability_target() );
			}
			// The move target is copied even when processing was skipped because the actor can
			// neither move nor act.
			m_fate_step.target_move_position = m_behavior.get_move_target();
		}
		else
		{
			m_fate_step.target_move_position = m_actor.get_position();
		}
	}
	
	public N_combat_path.Combat_Fate.fate_step get_fate_step()
	{
		return m_fate_step;
	}

	public bool get_is_active()
	{
		return m_is_active;
	}

	public N_combat_path.Ai_Behavior get_behavior()
	{
		return m_behavior;
	}

	public void set_behavior_from_prefab( N_combat_path.Ai_Behavior behavior_prefab )
	{
		m_behavior = instantiate_behavior( behavior_prefab );
		m_behavior.set_actor( m_actor );
	}

	public void set_behavior( N_combat_path.Ai_Behavior behavior_instance )
	{
		m_behavior = behavior_instance;
		m_behavior.set_actor( m_actor );
	}

	public void set_actor( Actor actor )
	{
		m_actor = actor;
		// m_behavior must already be assigned, for example from the prefab in Awake, or this call
		// throws.
		m_behavior.set_actor( actor );
	}

	public void set_active( bool value )
	{
		m_is_active = value;
	}
	
	private void Awake()
	{
		if ( m_behavior_prefab != null )
		{
			m_behavior = instantiate_behavior( m_behavior_prefab );
		}
	}
	
	private N_combat_path.Ai_Behavior instantiate_behavior( N_combat_path.Ai_Behavior behavior_prefab )
	{
		N_combat_path.Ai_Behavior behavior = Instantiate( behavior_prefab ) as N_combat_path.Ai_Behavior;
		behavior.transform.parent = transform;
		
		return behavior;
	}
	
	private void OnDestroy()
	{
		if ( m_behavior != null )
		{
			// Destroys the behavior's GameObject whether it was cloned here or handed in through
			// set_behavior.
			Destroy( m_behavior.gameObject );
		}
	}
}
