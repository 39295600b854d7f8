using UnityEngine;

namespace N_combat_path
{
	/// <summary> Shows the waypoint on a position of the level. </summary>
	public class Set_Waypoint_Action : Combat_Path_Action
	{
		[SerializeField] private Game_Position m_position;

		public override void play_on_target(Actor target)
		{
			Combat_Path.GS().set_waypoint(m_position);
		}
	}
}
