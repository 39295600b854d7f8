/*
 * Spawns a gadget of a given info at a position for an owner, in a zero-length clip.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Spawn_Gadget_Clip : Timeline_Clip {
		Gadget_Info m_gadget_to_spawn;
		Game_Position m_spawn_position;
		Actor m_gadget_owner;

		public Spawn_Gadget_Clip( Gadget_Info gadget_to_spawn, Game_Position position, Actor owner ) {
			m_gadget_to_spawn = gadget_to_spawn;
			m_spawn_position = position;
			m_gadget_owner = owner;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}

		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			Combat_Path.GS().get_gadget_controller().spawn_gadget( m_gadget_to_spawn, m_spawn_position, m_gadget_owner, true, false );
		}
	}
}
