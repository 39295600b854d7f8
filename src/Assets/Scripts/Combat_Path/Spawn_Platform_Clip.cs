/*
 * Loads a platform prefab into a slot, found by slot id, when the clip plays; the clip takes no
 * time.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Spawn_Platform_Clip : Timeline_Clip {
		Platform m_prefab_to_spawn;
		string m_slot_id;
		
		public Spawn_Platform_Clip( Platform prefab, string slot_id ) {
			m_prefab_to_spawn = prefab;
			m_slot_id = slot_id;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}
		
		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			Platform_Controller.GS().load_platform_in_slot( m_prefab_to_spawn, m_slot_id );
		}
	}
}
