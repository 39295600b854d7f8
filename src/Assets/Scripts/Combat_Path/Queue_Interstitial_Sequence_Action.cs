using UnityEngine;
using WellFired;

namespace N_combat_path
{
	/// <summary> Queues a sequence to play before the next player turn. </summary>
	public class Queue_Interstitial_Sequence_Action : Combat_Path_Action
	{
		[SerializeField] private USSequencer m_sequence;

		public override void play_on_target(Actor target)
		{
			Combat_Path.GS().queue_interstitial_sequence(m_sequence);
		}
	}
}
