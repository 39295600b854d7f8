using N_game;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class Game_Systems_Tests {

	[Fact]
	public void the_driver_starts_the_game_state_machine_which_brings_back_the_saved_settings() {
		Test_Setup.ensure();
		Player_Loop.reset();
		Test_Setup.forget(typeof(Game_State_Machine)); // a fresh start, whatever ran before
		GameObject systems = new GameObject("game_systems");
		systems.SetActive(false);
		systems.AddComponent<Game_Systems>();
		Sound_Manager sound = systems.AddComponent<Sound_Manager>();
		typeof(Sound_Manager).GetField("m_master_mixer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(sound, new AudioMixer());
		systems.SetActive(true);
		UI_Dialogue_Panel.set_text_speed(2);
		Assert.True(Game_Storage.save_settings());
		UI_Dialogue_Panel.set_text_speed(0);

		Player_Loop.run_frame(0.1f);
		Assert.Equal(2, UI_Dialogue_Panel.get_text_speed());
	}
}
