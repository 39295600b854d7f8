using UnityEngine;

namespace N_combat_path
{
	/// <summary> Marks a checkpoint reached ("defeat" loses the level). </summary>
	public class Track_Checkpoint_Action : Combat_Path_Action
	{
		[SerializeField] private string m_checkpoint;

		public override void play_on_target(Actor target)
		{
			Combat_Path.GS().track_checkpoint(m_checkpoint);
		}
	}
}
