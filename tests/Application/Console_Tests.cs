/*
 * Plants a save file for profile 1 under the test persist folder, then checks that
 * wipe_profile_data leaves it after a wrong command name or argument count and removes it once
 * given exactly one argument.
 */
using System.IO;
using Xunit;

public class Console_Tests {

	[Fact]
	public void the_first_word_picks_the_command_which_checks_the_count_of_words_it_gets() {
		string save = Path.Combine(Path.Combine(Test_Setup.ensure(), "persist"), "profile1_playthrough.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(save));
		File.WriteAllText(save, "saved");
		N_application.Console.Command_Processor console = N_application.Console.get_command_processor();

		console.process_command("wipe_profile_data");
		console.process_command("wipe_profile_data 1 2");
		console.process_command("wipe_profile 1");
		Assert.True(File.Exists(save));

		// Spaces before, between and after the words are tolerated.
		console.process_command("  wipe_profile_data   1 ");
		Assert.False(File.Exists(save));
	}
}
