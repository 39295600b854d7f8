namespace N_game
{
	/// <summary> The sequence a cinematic state plays, and the state to go to once it is over. </summary>
	public class Cinematic_Info
	{
		public WellFired.USSequencer sequence_prefab;
		/// <summary>
		/// Stored as a System.Type, not an instance; nothing here constrains which type.
		/// </summary>
		public System.Type game_state_to_trigger_on_completion;
	}
}
