/*
 * Checks that a dialogue chunk's match score counts only the details whose attributes its criteria
 * name.
 */
using N_detail_manager;
using N_dialogue_internal;
using Xunit;

public class Criteria_Tests {

	[Fact]
	public void a_chunk_weighs_only_the_details_of_the_attributes_its_criteria_name() {
		dialogue_chunk chunk = dialogue_chunk.generate_dialogue_chunk("Diona", "Onward.");
		chunk.add_criterion("courage", ">=", 3);
		detail_manager details = new detail_manager();

		details.set_detail("wisdom", 5, true);
		// -1 means no match: wisdom is named by no criterion and courage 2 fails >= 3; courage 4
		// scores 1 for one criterion met, and setting courage again replaced the old detail,
		// leaving two.
		Assert.Equal(-1, chunk.match_details(details.get_details()));
		details.set_detail("courage", 2, true);
		Assert.Equal(-1, chunk.match_details(details.get_details()));
		details.set_detail("courage", 4, true);
		Assert.Equal(1, chunk.match_details(details.get_details()));
		Assert.Equal(2, details.get_details().Count);
		Assert.False(chunk.is_reply());
	}
}
