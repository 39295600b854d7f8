/*
 * Refreshes an actor's resources at once, in a zero-length clip; ToString reads the actor's name,
 * so the actor must be non-null.
 */
using UnityEngine;

using N_application;

public class Refresh_Resources_Clip : Timeline_Clip {
	Actor m_actor;

	public Refresh_Resources_Clip(Actor actor) {
		m_actor = actor;
	}
	
	public override Timeline_Clip.E_Type get_type() {
		return Timeline_Clip.E_Type.Instantaneous;
	}
	
	public override int get_duration() {
		return 0;
	}
	
	public override void process(float t_start, float t_end) {
		m_actor.refresh_resources();
	}
	
	public override string ToString() {
		return "Refresh Resources Clip for " + m_actor.get_name();
	}
}
