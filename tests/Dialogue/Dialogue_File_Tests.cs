/*
 * Covers the dialogue path from text to choice: Dialogue_Loader parses the marker-delimited format
 * into String_Dialogue_Chunk objects, dialogue_chunk and Criterion turn those into runtime chunks
 * and checks, and dialogue_resolution_system picks a chunk by matching them against its
 * detail_manager. Text assets are registered with Resources.add before loading, and the
 * dialogue_resolution_system singleton is reset or forgotten around tests that change it, so later
 * tests see the shipped state.
 */
using System.Collections.Generic;
using N_criteria_interal;
using N_criteria_shared;
using N_detail_manager;
using N_dialogue_internal;
using N_dialogue_loader;
using N_dialogue_resolution;
using UnityEngine;
using Xunit;

public class Dialogue_File_Tests {

	/// <summary>
	/// Tail of a chunk: closes its lines, adds the one criterion situation equals start_trigger,
	/// and leaves the details block empty.
	/// </summary>
	private const string C_CHUNK_END = "|End DiAlOgUe|\n|BeGiN CrItErIa|\nsituation\nequals\nstart_trigger\n|EnD CrItErIa|\n|BeGiN DeTaIlS\n|EnD DeTaIlS\n";

	[Fact]
	public void a_new_game_starts_with_the_auto_load_details_and_a_description_is_the_chunk_meeting_most_criteria() {
		Player_Loop.reset();
		dialogue_resolution_system drs = dialogue_resolution_system.GS();
		drs.reset();
		// reset loads the auto-load details, so Nephele_in_party is set to the string "false" and
		// is_Nephele_in_party reads it as false.
		Assert.True(drs.get_detail_manager().is_detail_set("Nephele_in_party", "false"));
		Assert.False(drs.get_detail_manager().is_Nephele_in_party());

		Assert.Equal("Where it all began: the Agora of Athens.", drs.get_narrative_map_description("sh1_athens_agora").m_dialogue);
		Assert.Equal("We passed through here.", drs.get_narrative_map_description("sh2_sparta").m_dialogue);
		dialogue_chunk depart = drs.get_depart_description("INTRO", "sh1_athens_agora", "cp_0_start_1_athens_agora");
		Assert.Equal("Diona", depart.m_speaker);
		Assert.Equal("Home to Athens. The Agora will be crowded today.", depart.m_dialogue);
	}

	[Fact]
	public void a_chunk_reads_its_interaction_text_lines_criteria_and_details_and_drops_a_trailing_comment() {
		Player_Loop.reset();
		// Header lines in order: version, chunk name, speaker, then interaction text before the
		// dialogue block; criteria come as attribute, operation, value and details as name, value,
		// temporary flag.
		Resources.add("test/dialogue", new TextAsset("Version: T3\ngreeting\nDiona(diona)\nLook around\n|BeGiN DiAlOgUe|\nHello.\nWelcome // draft\n"
			+ "|End DiAlOgUe|\n|BeGiN CrItErIa|\ncourage\nless_than\n3\n|EnD CrItErIa|\n|BeGiN DeTaIlS\nmood\ncalm\nfalse\n|EnD DeTaIlS\n"));

		bool thoth;
		List<String_Dialogue_Chunk> chunks = Dialogue_Loader.load_dialogue_chunks(out thoth, "test/dialogue");
		// The out flag comes back true for this T3 version header.
		Assert.True(thoth);
		Assert.Single(chunks);
		Assert.Equal("Look around", chunks[0].m_interaction_text);
		Assert.Equal(E_criterion_operation.less_than, chunks[0].m_criteria.m_list[0].m_operation);
		Assert.False(chunks[0].m_details[0].get_temporary_as_bool());
		dialogue_chunk chunk = new dialogue_chunk(chunks[0]);
		// Lines are joined with newlines and the // draft comment is cut off, leaving the space
		// before it.
		Assert.Equal("Hello.\nWelcome ", chunk.m_dialogue);
		Assert.True(chunk.m_details_to_set.is_detail_set("mood", "calm"));
	}

	[Fact]
	public void each_criterion_operation_compares_the_detail_with_the_criterion_value() {
		string[] operations = { "equals", "not_equals", "less_than", "less_equal", "greater_than", "greater_equal" };
		// Entry i is whether a detail of 2, then 3, meets the value 3 under operations[i], with
		// the detail on the left: 2 is less than 3, and 3 only equals it.
		bool[] detail_2_meets_3 = { false, true, true, true, false, false };
		bool[] detail_3_meets_3 = { true, false, false, true, false, true };
		detail two = new detail(default(attribute_id));
		two.set_value(2);
		// three is copied from two and then changed, while two must still read 2 in the loop.
		detail three = new detail(two);
		three.set_value(3);
		for (int index = 0; index < operations.Length; index++) {
			String_Criterion criterion = new String_Criterion("courage", "3");
			criterion.m_operation = (E_criterion_operation)System.Enum.Parse(typeof(E_criterion_operation), operations[index]);
			Assert.Equal(detail_2_meets_3[index], new Criterion(criterion).resolve_relevant_detail(two));
			Assert.Equal(detail_3_meets_3[index], new Criterion(criterion).resolve_relevant_detail(three));
		}
		// A string criterion built from two arguments matches a string detail with the same value.
		Assert.True(new Criterion(new String_Criterion("mood", "calm")).resolve_relevant_detail(new detail(new String_Detail("mood", "calm", "true"))));
	}

	[Fact]
	public void a_pending_reply_picks_among_reply_chunks_only_and_is_then_wiped() {
		dialogue_resolution_system drs = dialogue_resolution_system.GS();
		drs.clear_loaded_chunks();
		drs.set_detail_manager(new detail_manager());
		dialogue_chunk line = dialogue_chunk.generate_dialogue_chunk("Diona", "Onward.");
		line.add_criterion("courage", "==", 3);
		line.add_criterion("wisdom", "==", 1);
		dialogue_chunk reply = dialogue_chunk.generate_dialogue_chunk("Nephele", "Agreed.");
		reply.add_criterion("reply_id", "==", 7);
		drs.add_dialogue_chunk(line);
		drs.add_dialogue_chunk(reply);
		drs.get_detail_manager().set_detail("courage", 3, true);
		drs.get_detail_manager().set_detail("wisdom", 1, true);
		drs.get_detail_manager().set_detail("reply_id", 7, true);

		// line meets two criteria and reply only one, yet the set reply_id limits the pick to
		// reply chunks; resolving then clears the pending reply.
		Assert.Same(reply, drs.resolve_dialogue());
		Assert.False(drs.get_detail_manager().has_reply());
		Random.InitState(24917099); // its first draw is exactly 1: the top of a float range
		// With no reply pending the ordinary chunk is picked even at the top of the random range,
		// and reset restores the system for later tests.
		Assert.Same(line, drs.resolve_dialogue());
		drs.reset();
	}

	[Fact]
	public void the_lines_of_auto_load_can_be_played_as_soon_as_the_dialogue_system_exists() {
		Player_Loop.reset();
		Resources.add("Game_Data/Dialogue/auto_load", new TextAsset("Version: 1\nhello\nDiona(diona)\n|BeGiN DiAlOgUe|\nHello.\n" + C_CHUNK_END));
		// Forgetting the singleton makes the next GS() build a new system, which must already have
		// read the stubbed auto_load.
		Test_Setup.forget(typeof(dialogue_resolution_system));

		// The third value is the temporary flag; this situation detail meets the start_trigger
		// criterion that C_CHUNK_END adds.
		dialogue_resolution_system.GS().get_detail_manager().set_detail("situation", "start_trigger", "true");
		Assert.Equal("Hello.", dialogue_resolution_system.GS().resolve_dialogue().m_dialogue);
		// Forgotten again and reset, so later tests do not get the system built from the stub.
		Test_Setup.forget(typeof(dialogue_resolution_system));
		Player_Loop.reset();
	}
}
