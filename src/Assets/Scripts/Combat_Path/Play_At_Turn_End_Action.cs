using UnityEngine;

namespace N_combat_path
{
	/// <summary> Plays another action on the same target when the turn ends. </summary>
	public class Play_At_Turn_End_Action : Combat_Path_Action
	{
		[SerializeField] private Combat_Path_Action m_action;

		public override void play_on_target(Actor target)
		{
			Combat_Path.GS().enqueue_action(m_action, target);
		}
	}
}
