/*
 * Builds a timeline by appending, one after another, the effect timelines of all gadgets that
 * match the configured gadget info. The actor, the positions, the position sequence and the
 * dependencies passed in are not used.
 */
using System.Collections.Generic;
using UnityEngine;
using N_combat_path;

namespace N_combat_path
{
	public class Trigger_Gadget_Effect : Effect
	{
		// Data
		// ------------------------------
		[SerializeField] private Gadget_Info m_gadget_info = null;

		// Queries
		// ------------------------------
		public override N_application.Timeline get_effect_timeline(Actor source_actor, Game_Position ability_target_position, Game_Position effect_position, ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies)
		{
			N_application.Timeline timeline = new N_application.Timeline();

			// Get gadgets with the target info...may be more than one
			List<Gadget> gadgets = Combat_Path.GS().get_gadget_controller().get_gadgets_for_gadget_info(m_gadget_info);
			// Appended in the order the controller returns them; no matches gives an empty
			// timeline.
			foreach(Gadget gadget in gadgets)
			{
				timeline.append_timeline(gadget.get_effect_timeline());
			}

			return timeline;
		}
	}
}
