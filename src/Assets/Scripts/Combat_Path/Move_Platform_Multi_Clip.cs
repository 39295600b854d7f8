/*
 * Moves a platform along a chain of world positions during a timed clip, carrying its inhabitant's
 * model and any gadgets that follow the platform, and turns it when the source and destination
 * slots face different ways. The constructor sums the per-leg durations into seconds and
 * milliseconds. on_enter detaches the platform from the source slot and gathers the gadgets at its
 * position, and process then interpolates one leg at a time. on_exit places the platform in the
 * destination slot and commits the actor's position and facing, while on_undo puts everything back
 * in the source slot. on_enter has to run before process, on_exit and on_undo, because it sets
 * m_platform and m_gadgets.
 */
using UnityEngine;
using System.Collections.Generic;

using N_application;

namespace N_combat_path {
	public class Move_Platform_Multi_Clip : Timeline_Clip {
		Platform m_platform;
		/// <summary>
		/// May be null when the platform carries nobody; every use checks for that.
		/// </summary>
		Actor m_inhabitant;

		List<Gadget> m_gadgets;

		Platform_Slot m_source_slot;
		Platform_Slot m_destination_slot;
		/// <summary>
		/// Holds one more entry than m_durations: entry 0 is the start, and entry i+1 is where leg
		/// i ends.
		/// </summary>
		Vector3[] m_world_positions;
		float[] m_durations;

		/// <summary>
		/// Number of legs entered so far; it stays 0 until the first process call.
		/// </summary>
		int m_current_destination_index;

		/// <summary>
		/// The total in milliseconds, which get_duration reports.
		/// </summary>
		int m_travel_time;
		float m_travel_time_seconds;
	
		bool m_has_played_sound;

		public Move_Platform_Multi_Clip(Actor inhabitant,Platform_Slot source,Platform_Slot destination,Vector3[] world_positions,float[] durations) {
			m_inhabitant = inhabitant;

			m_source_slot = source;
			m_destination_slot = destination;
			m_world_positions = world_positions;
			m_durations = durations;

			m_current_destination_index = 0;
			m_travel_time_seconds = 0.0f;
			// For example, durations {1, 2} give 3 seconds and a travel time of 3000.
			foreach( float dur in m_durations ) {
				m_travel_time_seconds += dur;
			}
			m_travel_time = (int)( 1000.0f * m_travel_time_seconds );
			
			m_has_played_sound = false;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Duration;
		}

		public override int get_duration() {
			return m_travel_time;
		}

		/// <summary>
		/// Scales every leg and the total by the same factor, so the leg proportions stay the same;
		/// get_duration reflects the new length only after this call.
		/// </summary>
		public void apply_cinematic_time_scale( float time_scale ) {
			for( int duration_i = 0; duration_i < m_durations.Length; duration_i++ ) {
				m_durations[duration_i] *= time_scale;
			}
			m_travel_time_seconds *= time_scale;
			m_travel_time = (int)( 1000.0f * m_travel_time_seconds );
		}

		public override void on_enter() {
			Game_Position pos = m_source_slot.get_platform_position();
			// The gadgets are looked up while the source slot still holds the platform, because
			// the position comes from that slot.
			m_gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_position( pos );
			
			m_platform = m_source_slot.get_platform();
			// The platform is detached here and kept in m_platform until on_exit gives it to the
			// destination slot.
			m_source_slot.set_platform(null);
		}
		
		/// <summary>
		/// Rebuilds the current leg's start and end as fractions of the whole clip. With durations
		/// {1, 2} and total 3, the first call moves from index 0 to 1 with the range 0 to 1/3. When
		/// t_end reaches 1/3, the index moves to 2 with the range 1/3 to 1, and the lerp factor
		/// becomes (t_end - 1/3) / (2/3).
		/// </summary>
		public override void process(float t_start, float t_end) {
			float start_t = 0;
			float end_t = 0;
			for( int dest_i = 0; dest_i < m_current_destination_index; dest_i++ ) {
				if( dest_i > 0 ) {
					start_t += m_durations[dest_i-1];
				}
				end_t += m_durations[dest_i];
			}
			float start_prop = start_t / m_travel_time_seconds;
			float end_prop = end_t / m_travel_time_seconds;
			// Advances at most one leg per call; the first call always advances, because end_prop
			// is 0.
			if( t_end >= end_prop && m_current_destination_index < m_durations.Length ) {
				if( m_current_destination_index > 0 ) {
					start_prop += m_durations[m_current_destination_index-1] / m_travel_time_seconds;
				}
				end_prop += m_durations[m_current_destination_index] / m_travel_time_seconds;
				m_current_destination_index++;
			}
			// The index is at least 1 here, since the first call has already advanced it.
			Vector3 start_pos = m_world_positions[m_current_destination_index-1];
			Vector3 end_pos = m_world_positions[m_current_destination_index];
			Vector3 platform_pos = Vector3.Lerp( start_pos, end_pos, ((t_end - start_prop) / (end_prop - start_prop)) );
			m_platform.set_position( platform_pos );
			
			E_Direction direction_source = m_source_slot.get_direction();
			E_Direction direction_destination = m_destination_slot.get_direction();
			// Turns the platform by the shorter way between the two slot angles: Up 0, Right 90,
			// Down 180, Left 270.
			if( direction_source != direction_destination ) {
				float rot_init = 0.0f;
				switch( direction_source ) {
					case E_Direction.Up:
						rot_init = 0.0f;
						break;
					case E_Direction.Down:
						rot_init = 180.0f;
						break;
					case E_Direction.Left:
						rot_init = 270.0f;
						break;
					case E_Direction.Right:
						rot_init = 90.0f;
						break;
				}
				float rot_target = 0.0f;
				switch( direction_destination ) {
					case E_Direction.Up:
						rot_target = 0.0f;
						break;
					case E_Direction.Down:
						rot_target = 180.0f;
						break;
					case E_Direction.Left:
						rot_target = 270.0f;
						break;
					case E_Direction.Right:
						rot_target = 90.0f;
						break;
				}
				// For example, Up (0) to Left (270) gives cw 270 and ccw 90, so the else branch
				// lerps from 360 down to 270. A 180-degree turn ties and also takes the else
				// branch.
				float cw = (360.0f + rot_target - rot_init) % 360.0f;
				float ccw = (360.0f + rot_init - rot_target) % 360.0f;
				float rot = rot_init;
				if( cw < ccw ) {
					if( rot_init > rot_target ) {
						rot_target += 360.0f;
					}
					// The rotation follows the clip's overall t_end, not the current leg's
					// progress.
					rot = Mathf.Lerp( rot_init, rot_target, t_end );
				}
				else {
					if( rot_target > rot_init ) {
						rot_init += 360.0f;
					}
					rot = Mathf.Lerp( rot_init, rot_target, t_end );
				}
				// Wraps angles raised past 360 by the branches above; for example, Left to Up
				// lerps from 270 to 360 and ends at 0.
				rot = rot % 360.0f;
				m_platform.set_rotation( rot );
			}
			
			Vector3 model_pos = platform_pos;
			// Raised platforms lift the models by their height in blocks.
			if( m_platform.get_height() > 0 ) {
				model_pos += new Vector3( 0.0f, (float)m_platform.get_height() * Base_Level.get_block_size().y, 0.0f );
			}
			if( m_inhabitant != null ) {
				Actor_Model actor_model = m_inhabitant.get_model();
				actor_model.set_position( model_pos );
			}
			
			if(    m_gadgets != null
				&& m_gadgets.Count > 0 )
			{
				foreach( Gadget gadget in m_gadgets ) {
					if( gadget.get_gadget_info().get_follows_platform() ) {
						Combat_Path.GS().get_gadget_controller().move_gadget_model( gadget, model_pos );
					}
				}
			}
			
			// Audio and camera focus happen only in play mode.
			if( Application.isPlaying ) {
				if(    m_platform.get_move_audio_clip() != null
					&& !m_has_played_sound
					&& t_start > 0.0f )
				{
					m_platform.get_sound_event_helper().play_clip( m_platform.get_move_audio_clip() );
					m_has_played_sound = true;
				}
				Combat_Path.GS().get_combat_camera().set_dynamic_focus_object( m_platform.gameObject, Combat_Camera.E_Camera_Priority.ECP_Actor_Involuntary_Movement );
			}
		}
		
		public override void on_exit() {
			// Attaching the platform before setting the actor's position makes the destination
			// slot's platform position available for it.
			m_destination_slot.set_platform( m_platform );
			if( m_inhabitant != null ) {	// the platform could be empty
				m_inhabitant.set_position( m_destination_slot.get_platform_position() );
				m_inhabitant.commit_position_change(true);
				if( m_source_slot.get_direction() != m_destination_slot.get_direction() ) {
					E_Direction new_facing = m_inhabitant.get_facing();
					// Turns the actor's facing by the same number of clockwise steps the platform
					// turned, so its facing relative to the platform is kept.
					int cw_rotations = Base_Level.get_CW_rotations_between( m_source_slot.get_direction(), m_destination_slot.get_direction() );
					for( int i = 0; i < cw_rotations; i++ ) {
						new_facing = Base_Level.get_next_direction_CW( new_facing );
					}
					m_inhabitant.set_facing( new_facing );
				}
			}
			
			if(    m_gadgets != null
				&& m_gadgets.Count > 0 )
			{
				foreach( Gadget gadget in m_gadgets ) {
					if( gadget.get_gadget_info().get_follows_platform() ) {
						Combat_Path.GS().get_gadget_controller().move_gadget( gadget, m_destination_slot.get_platform_position() );
					}
				}
			}
			
			if( Application.isPlaying ) {
				Combat_Path.GS().get_combat_camera().remove_dynamic_focus_object( m_platform.gameObject );
			}
		}

		public void on_undo() {
			// The destination slot is cleared only if one of its effects moves a platform in from
			// this clip's source slot, either directly or as the last step of a multi-step move.
			foreach( Platform_Slot_Effect slot_effect in m_destination_slot.get_effects() )
			{
				if( slot_effect.type == E_Platform_Slot_Effect_Type.EPSET_Translate ) {
					if( slot_effect.slot_id == m_source_slot.get_id() ) {
						m_destination_slot.set_platform(null);
					}
				}
				else if( slot_effect.type == E_Platform_Slot_Effect_Type.EPSET_Translate_Multi ) {
					if( slot_effect.translate_multi_steps[slot_effect.translate_multi_steps.Count-1].slot_id == m_source_slot.get_id() ) {
						m_destination_slot.set_platform(null);
					}
				}
			}
			
			// m_platform is null if on_enter never ran, and then nothing else is restored.
			if( m_platform != null ) {
				Game_Position source_pos = m_source_slot.get_position();
				Vector3 source_world_pos = Base_Level.GS().get_world_position( source_pos );
				m_platform.set_position( source_world_pos );
				
				E_Direction source_direction = m_source_slot.get_direction();
				float rotation = 0.0f;
				switch( source_direction ) {
					case E_Direction.Up:
						rotation = 0.0f;
						break;
					case E_Direction.Down:
						rotation = 180.0f;
						break;
					case E_Direction.Left:
						rotation = 270.0f;
						break;
					case E_Direction.Right:
						rotation = 90.0f;
						break;
				}
				m_platform.set_rotation( rotation );
				
				m_source_slot.set_platform( m_platform );
				
				Vector3 neu_model_pos = source_world_pos;
				if( m_platform.get_height() > 0 ) {
					neu_model_pos += new Vector3( 0.0f, (float)m_platform.get_height() * Base_Level.get_block_size().y, 0.0f );
				}
				if( m_inhabitant != null ) {
					Actor_Model actor_model = m_inhabitant.get_model();
					actor_model.set_position( neu_model_pos );
					// Facing is turned back only if the actor stands on the destination platform
					// position, which on_exit leaves it at. It is checked before set_position
					// moves the actor to the source.
					if(    m_inhabitant.get_position() == m_destination_slot.get_platform_position()
						&& m_source_slot.get_direction() != m_destination_slot.get_direction() )
					{
						E_Direction new_facing = m_inhabitant.get_facing();
						int cw_rotations = Base_Level.get_CW_rotations_between( m_destination_slot.get_direction(), m_source_slot.get_direction() );
						for( int i = 0; i < cw_rotations; i++ ) {
							new_facing = Base_Level.get_next_direction_CW( new_facing );
						}
						m_inhabitant.set_facing( new_facing );
					}
					m_inhabitant.set_position( m_source_slot.get_platform_position() );
					m_inhabitant.commit_position_change(true);
				}
				
				if(    m_gadgets != null
					&& m_gadgets.Count > 0 )
				{
					foreach( Gadget gadget in m_gadgets ) {
						if( gadget.get_gadget_info().get_follows_platform() ) {
							Combat_Path.GS().get_gadget_controller().move_gadget_model( gadget, neu_model_pos );
						}
					}
				}
			}
		}
	}
}
