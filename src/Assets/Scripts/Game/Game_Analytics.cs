/*
 * Reports gameplay milestones to an analytics service. Each static method builds a string-keyed
 * parameter dictionary from its arguments and posts it under a fixed event name through
 * N_application.Analytics.GS().post_event. Every method is marked Conditional("USE_ANALYTICS"), so
 * in builds without that symbol the compiler removes calls to them, including evaluation of their
 * arguments. The methods keep no state and need no call order.
 */
namespace N_game
{
	/// <summary>
	/// Every event method is static; the empty public constructor holds nothing.
	/// </summary>
	public class Game_Analytics
	{
		//*******************************************
		#region Constants
		const string C_BEGIN_COMBAT_PATH_EVENT = "begin_combat_path";
		const string C_EARNED_OBJECTIVE_EVENT = "earned_objective";
		const string C_FAILED_COMBAT_PATH_EVENT = "failed_combat_path";
		
		const string C_BEGIN_SOCIAL_HUB_EVENT = "begin_social_hub";
		const string C_UNLOCK_EXIT_EVENT = "unlock_exit";
		const string C_UNLOCK_ABILITY = "unlock_ability";

		const string C_COMBAT_PATH_ID = "cp_id";
		const string C_OBJECTIVE_TYPE = "objective";
		const string C_MAIN_OBJECTIVE_ID = "main";
		const string C_BONUS_OBJECTIVE_ID = "bonus";
		const string C_HARD_OBJECTIVE_ID = "hard";

		const string C_SOCIAL_HUB_ID = "sh_id";
		const string C_EXIT_ID = "exit";

		const string C_ABILITY_ID = "ability_id";

		#endregion
		//*******************************************

		//*******************************************
		#region Lifetime
		public Game_Analytics( )
		{
		}

		#endregion
		//*******************************************

		//*******************************************
		#region Event Listeners

		[System.Diagnostics.Conditional( "USE_ANALYTICS" )]
		public static void begin_combat_path( string combat_path_id )
		{
			N_application.Analytics.GS( ).post_event( C_BEGIN_COMBAT_PATH_EVENT, new System.Collections.Generic.Dictionary<string, object>( )
			{
				{ C_COMBAT_PATH_ID, combat_path_id },
			} );

		}

		/// <summary>
		/// The cp_id key matches the one used by begin_combat_path and failed_combat_path.
		/// </summary>
		[System.Diagnostics.Conditional( "USE_ANALYTICS" )]
		public static void earned_objective( string combat_path_id, N_player_progress_data.Player_Progress_Data.E_Objective_Type objective_type )
		{
			// Starts as "main", so any objective type other than EOT_Bonus or EOT_Hard is reported
			// as main.
			string objective_type_string = C_MAIN_OBJECTIVE_ID;
			if( objective_type == N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Bonus ) { objective_type_string = C_BONUS_OBJECTIVE_ID; }
			else if( objective_type == N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Hard ) { objective_type_string = C_HARD_OBJECTIVE_ID; }

			N_application.Analytics.GS( ).post_event( C_EARNED_OBJECTIVE_EVENT, new System.Collections.Generic.Dictionary<string, object>( )
			{
				{ C_COMBAT_PATH_ID, combat_path_id },
				{ C_OBJECTIVE_TYPE, objective_type_string }
			} );
		}

		[System.Diagnostics.Conditional( "USE_ANALYTICS" )]
		public static void failed_combat_path( string combat_path_id )
		{
			N_application.Analytics.GS( ).post_event( C_FAILED_COMBAT_PATH_EVENT, new System.Collections.Generic.Dictionary<string, object>( )
			{
				{ C_COMBAT_PATH_ID, combat_path_id }
			} );
		}

		[System.Diagnostics.Conditional( "USE_ANALYTICS" )]
		public static void begin_social_hub( string social_hub_id )
		{
			N_application.Analytics.GS( ).post_event( C_BEGIN_SOCIAL_HUB_EVENT, new System.Collections.Generic.Dictionary<string, object>( )
			{
				{ C_SOCIAL_HUB_ID, social_hub_id }
			} );
		}

		[System.Diagnostics.Conditional( "USE_ANALYTICS" )]
		public static void unlock_exit( string social_hub_id, int exit_index )
		{
			// Concatenating with "" turns the index into its decimal text, so exit 3 is posted as
			// the string "3", not as an int.
			N_application.Analytics.GS( ).post_event( C_UNLOCK_EXIT_EVENT, new System.Collections.Generic.Dictionary<string, object>( )
			{
				{ C_SOCIAL_HUB_ID, social_hub_id },
				{ C_EXIT_ID, "" + exit_index}
			} );
		}

		[System.Diagnostics.Conditional( "USE_ANALYTICS" )]
		public static void unlock_ability( string ability_id )
		{
			N_application.Analytics.GS( ).post_event( C_UNLOCK_ABILITY, new System.Collections.Generic.Dictionary<string, object>( )
			{
				{ C_ABILITY_ID, ability_id }
			} );
		}
		#endregion
		//*******************************************
	}
}
