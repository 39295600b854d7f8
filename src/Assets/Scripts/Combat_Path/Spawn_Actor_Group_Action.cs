using UnityEngine;

namespace N_combat_path
{
	/// <summary> Spawns one of the level's actor groups (reinforcements). </summary>
	public class Spawn_Actor_Group_Action : Combat_Path_Action
	{
		[SerializeField] private string m_actor_group_id;

		public override void play_on_target(Actor target)
		{
			Combat_Path.GS().spawn_actor_group(m_actor_group_id);
		}
	}
}
