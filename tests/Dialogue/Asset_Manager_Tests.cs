using N_game;
using Xunit;

public class Asset_Manager_Tests {

	[Fact]
	public void only_characters_on_the_portrait_list_have_a_portrait_whatever_the_case() {
		Assert.Equal("diona", Asset_Manager.get_character_portrait_large("Diona").name);
		Assert.Equal("the jackal", Asset_Manager.get_character_portrait_large("The Jackal").name);
		Assert.Null(Asset_Manager.get_character_portrait_large("ARTEMIS_PROMPT"));
	}
}
