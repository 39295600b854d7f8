using System;
using System.Collections.Generic;

namespace N_combat_path {
	// What a slot receives at the end of a player turn: the platform of slot 'slot_id' moves (EPSET_Translate) or turns (EPSET_Rotate) into it,
	// or (EPSET_Translate_Multi) the platform of the last step's slot moves into it through the slots of the steps before, last to first.
	[Serializable]
	public class Platform_Slot_Effect {
		[Serializable]
		public class Step {
			public string slot_id;
		}

		public E_Platform_Slot_Effect_Type type;
		public string slot_id;
		public List<Step> translate_multi_steps;
	}
}
