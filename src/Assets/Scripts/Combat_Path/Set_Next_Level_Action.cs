using UnityEngine;

namespace N_combat_path
{
	/// <summary> Makes a victory load the given level instead of the game map's destination. </summary>
	public class Set_Next_Level_Action : Combat_Path_Action
	{
		[SerializeField] private string m_level_id;

		public override void play_on_target(Actor target)
		{
			Combat_Path.GS().set_pending_level_to_load_override(m_level_id);
		}
	}
}
