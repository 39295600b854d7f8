using System.Collections.Generic;
using N_application;
using N_game;
using UnityEngine;
using WellFired;
using Xunit;

public class Achievement_Tracker_Tests {

	[Fact]
	public void a_skipped_cinematic_still_reports_its_achievement() {
		Player_Loop.reset();
		// Importing an empty dictionary clears every count.
		Achievement_Tracker.GS().import_tracking_data(new Dictionary<string, int>());
		GameObject cinematic = new GameObject("cinematic");
		USSequencer sequencer = cinematic.AddComponent<USSequencer>();
		GameObject track = new GameObject("achievement");
		track.transform.SetParent(cinematic.transform);
		// The event's time is long after the 0.1 s played, so only Skip can fire it.
		track.AddComponent<Unlock_Achievement_Event>().FireTime = 5f;

		sequencer.Play();
		Player_Loop.run_frame(0.1f);
		sequencer.Skip();
		Assert.Equal(new Dictionary<string, int> { { "THROWN_IN_LABYRINTH", 1 } }, Achievement_Tracker.GS().export_tracking_data());
	}

	[Fact]
	public void each_reported_achievement_event_is_counted_under_its_id() {
		Achievement_Tracker.GS().import_tracking_data(new Dictionary<string, int>());
		Game_Achievements.on_combat_event(Game_Achievements.E_Combat_Event.ECE_Backstab);
		Game_Achievements.on_combat_event(Game_Achievements.E_Combat_Event.ECE_Backstab);
		Game_Achievements.on_social_hub_visited("sh1_athens_agora");
		Game_Achievements.on_read_glossary_entry();
		Assert.Equal(new Dictionary<string, int> { { "BACKSTAB", 2 }, { "VISIT_SH_ATHENS_AGORA", 1 }, { "READ_GLOSSARY_ENTRY", 1 } },
			Achievement_Tracker.GS().export_tracking_data());
	}

	[Fact]
	public void counts_survive_an_export_and_an_import_that_replaces_the_current_ones() {
		Achievement_Tracker tracker = Achievement_Tracker.GS();
		tracker.import_tracking_data(new Dictionary<string, int>());
		tracker.on_achievement_event("BACKSTAB");
		tracker.on_achievement_event("KILL_ALLY");
		Dictionary<string, int> saved = tracker.export_tracking_data();
		tracker.on_achievement_event("BACKSTAB");
		// The export is a copy: the later event did not change it.
		Assert.Equal(1, saved["BACKSTAB"]);

		// An import replaces all counts, so OTHER_PROFILE does not survive the next import.
		tracker.import_tracking_data(new Dictionary<string, int> { { "OTHER_PROFILE", 5 } });
		tracker.import_tracking_data(saved);
		tracker.on_achievement_event("KILL_ALLY");
		Assert.Equal(new Dictionary<string, int> { { "BACKSTAB", 1 }, { "KILL_ALLY", 2 } }, tracker.export_tracking_data());
	}
}
