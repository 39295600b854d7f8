/*
 * A named, serializable list of combat path triggers.
 */
using System;
using System.Collections.Generic;

namespace N_combat_path
{
	[Serializable]
	public class Combat_Path_Trigger_Set
	{
		public string name;
		public List<Combat_Path_Trigger> triggers;
	}
}
