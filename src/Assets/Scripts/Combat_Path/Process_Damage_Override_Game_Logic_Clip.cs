/*
 * Applies a damage effect with a fixed damage amount on one tile, in a zero-length clip.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Process_Damage_Override_Game_Logic_Clip : Timeline_Clip {
		General_Damage_Effect m_effect;
		Actor m_source_actor;
		Game_Position m_effect_tile;
		uint m_damage_override;

		public Process_Damage_Override_Game_Logic_Clip( General_Damage_Effect effect, Actor source_actor, Game_Position effect_tile, uint damage_override ) {
			m_effect = effect;
			m_source_actor = source_actor;
			m_effect_tile = effect_tile;
			m_damage_override = damage_override;
		}
		
		/// <summary>
		/// Exposes the tile so callers can tell which position this clip affects.
		/// </summary>
		public Game_Position get_effect_position() {
			return m_effect_tile;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}

		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			// Passes the override amount on, instead of letting the effect work out its own
			// damage.
			m_effect.process_damage_override( m_source_actor, m_effect_tile, m_damage_override );
		}
		
		public override string ToString() {
			return "Process Damage Override Game Logic Clip for " + m_effect.name + " on tile " + m_effect_tile + " with dmg: " + m_damage_override;
		}
	}
}
