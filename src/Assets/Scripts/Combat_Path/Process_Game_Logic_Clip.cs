/*
 * Runs an effect's game logic for a source actor, passing both the ability's target tile and the
 * tile this effect lands on, in a zero-length clip.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Process_Game_Logic_Clip : Timeline_Clip {
		Effect m_effect;
		Actor m_source_actor;
		Game_Position m_ability_target_tile;
		Game_Position m_effect_tile;

		public Process_Game_Logic_Clip( Effect effect, Actor source_actor, Game_Position ability_target_tile, Game_Position effect_tile ) {
			m_effect = effect;
			m_source_actor = source_actor;
			m_ability_target_tile = ability_target_tile;
			m_effect_tile = effect_tile;
		}
		
		/// <summary>
		/// This is the effect tile, which can differ from the ability target tile.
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
			m_effect.process( m_source_actor, m_ability_target_tile, m_effect_tile );
		}
		
		public override string ToString() {
			return "Process Game Logic Clip for " + m_effect.name + " on tile " + m_effect_tile;
		}
	}
}
