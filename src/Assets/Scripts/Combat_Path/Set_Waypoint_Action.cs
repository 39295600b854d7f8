using UnityEngine;

namespace N_combat_path
{
	/// <summary> Shows the waypoint on a position of the level, or takes it away. </summary>
	public class Set_Waypoint_Action : Combat_Path_Action
	{
		[SerializeField] private Game_Position m_position;
		[SerializeField] private bool m_should_clear;

		public override void play_on_target(Actor target)
		{
			if (m_should_clear)
			{
				Combat_Path.GS().clear_waypoint();
			}
			else
			{
				Combat_Path.GS().set_waypoint(m_position);
			}
		}
	}
}
