/*
 * Tells Effects_Controller, through a zero-length clip, to prepare effects playback for a source
 * actor and its targets.
 */
using UnityEngine;
using System.Collections.Generic;

using N_application;

namespace N_combat_path {
	public class Prepare_Effects_Playback_Clip : Timeline_Clip {
		Actor m_source_actor;
		List<Actor> m_target_actors;

		public Prepare_Effects_Playback_Clip( Actor source_actor, List<Actor> target_actors ) {
			m_source_actor = source_actor;
			m_target_actors = target_actors;
		}

		public override Timeline_Clip.E_Type get_type() {
			return Timeline_Clip.E_Type.Instantaneous;
		}

		public override int get_duration() {
			return 0;
		}
		
		public override void process(float t_start, float t_end) {
			Effects_Controller.GS().prepare_effects_playback( m_source_actor, m_target_actors );
		}
		
		public override string ToString() {
			// Needs a non-null source actor, because the name is read here.
			return "Initialize Effects Clip (" + m_source_actor.get_name() + ")";
		}
	}
}
