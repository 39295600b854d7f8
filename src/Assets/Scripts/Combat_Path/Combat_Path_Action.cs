using UnityEngine;

namespace N_combat_path
{
	/// <summary> Something a level does when a trigger fires or an actor enters a volume; the target is the actor concerned, if any. </summary>
	public abstract class Combat_Path_Action : ScriptableObject
	{
		public abstract void play_on_target(Actor target);
	}
}
