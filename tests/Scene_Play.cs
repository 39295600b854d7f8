using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary> A player's part in the host's scenes: frames of 1/30 s, clicks (each followed by 10 frames) and the texts in view. </summary>
public static class Scene_Play {

	public static void frames(int count) {
		for (int frame = 0; frame < count; frame++) Player_Loop.run_frame(1f / 30f);
	}

	public static void click(string name) {
		Assert.True(EventSystem.click(Scenes.find(name)), name);
		frames(10);
	}

	public static string text(string path) {
		return GameObject.Find(path).GetComponent<Text>().text;
	}
}
