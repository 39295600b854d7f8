/*
 * Sends two objective kinds for one path to the analytics and captures the console output
 * meanwhile. It then compares the exact event lines in call order, with carriage returns removed
 * so the check holds on either line ending.
 */
using System.IO;
using N_game;
using N_player_progress_data;
using Xunit;

// Built as the game with USE_ANALYTICS (Game.Tests.csproj defines it), so these calls are compiled in.
public class Analytics_Tests {

	[Fact]
	public void an_earned_objective_reaches_the_engine_analytics_with_its_path_and_objective_kind() {
		TextWriter console = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		try {
			Game_Analytics.earned_objective("cp_0_intro", Player_Progress_Data.E_Objective_Type.EOT_Hard);
			Game_Analytics.earned_objective("cp_0_intro", Player_Progress_Data.E_Objective_Type.EOT_Main);
		}
		finally { System.Console.SetOut(console); }
		Assert.Equal("Analytics event: earned_objective {cp_id: cp_0_intro, objective: hard}\nAnalytics event: earned_objective {cp_id: cp_0_intro, objective: main}\n",
			log.ToString().Replace("\r", ""));
	}
}
