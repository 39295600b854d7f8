/*
 * Boots the title scene and drives the sound manager's first audio source. It checks that combat
 * music follows its start stinger, that the path's music returns after the end music, and that
 * slider volumes reach the mixer in decibels.
 */
using N_game;
using UnityEngine;
using Xunit;

public class Sound_Manager_Tests {

	private static AudioSource music() {
		Combat_Scene_Tests.boot();
		return Sound_Manager.GS().GetComponents<AudioSource>()[0];
	}

	[Fact]
	public void combat_music_follows_its_stinger_and_the_path_music_comes_back_after_the_end_music() {
		AudioSource source = music();
		AudioClip path_music = new AudioClip { name = "path_music" };
		Sound_Manager.GS().set_combat_music_clip(path_music, null);
		Sound_Manager.GS().start_combat_music();
		Assert.Equal("combat_start_stinger", source.clip.name);
		// One frame lets the stinger hand over to the path's music.
		Player_Loop.run_frame(0.1f);
		Assert.Same(path_music, source.clip);

		Sound_Manager.GS().start_combat_end_music(false);
		Player_Loop.run_frame(0.1f);
		Assert.Equal("combat_fail_loop", source.clip.name);
		Sound_Manager.GS().play_default_combat_music();
		Assert.Same(path_music, source.clip);
		Assert.True(source.isPlaying);
	}

	[Fact]
	public void slider_volumes_go_to_the_mixer_in_decibels_and_the_quietest_is_silence() {
		music();
		Sound_Manager sound = Sound_Manager.GS();
		sound.set_volume(E_Volume_Type.EVT_Music, 0.1f);
		// 0.005 is below the lowest audible setting, so it reads back as 0, silence, instead of as
		// its own value.
		sound.set_volume(E_Volume_Type.EVT_SFX, 0.005f);
		float music_db;
		Scenes.s_master_mixer.GetFloat("MUSIC_VOLUME", out music_db);
		Assert.Equal(-20f, music_db, 3);
		Assert.Equal(0.1f, sound.get_volume(E_Volume_Type.EVT_Music), 3);
		// The music volume reads back as the 0.1 it was set to, while this one returns 0.
		Assert.Equal(0f, sound.get_volume(E_Volume_Type.EVT_SFX));
	}
}
