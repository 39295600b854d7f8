/*
 * Fills a fixed span of the timeline with a duration clip that does nothing.
 */
using UnityEngine;

using N_application;

namespace N_combat_path {
	public class Padding_Clip : Timeline_Clip {
		int m_duration;

		public Padding_Clip(int duration) {
			m_duration = duration;
		}
		
		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Duration;
		}

		public override int get_duration() {
			return m_duration;
		}
		
		/// <summary>
		/// Intentionally empty; only the duration matters.
		/// </summary>
		public override void process(float t_start, float t_end) {
		}
	}
}
