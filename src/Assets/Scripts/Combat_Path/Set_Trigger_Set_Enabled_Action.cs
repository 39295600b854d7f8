using UnityEngine;

namespace N_combat_path
{
	/// <summary> Turns one of the level's trigger sets on or off. </summary>
	public class Set_Trigger_Set_Enabled_Action : Combat_Path_Action
	{
		[SerializeField] private string m_trigger_set_name;
		[SerializeField] private bool m_is_enabled = true;

		public override void play_on_target(Actor target)
		{
			Combat_Path.GS().set_trigger_set_enabled(m_trigger_set_name, m_is_enabled);
		}
	}
}
