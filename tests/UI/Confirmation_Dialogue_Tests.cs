/*
 * Builds a confirmation popup and a profile slot by hand, wiring the slot's private fields by
 * reflection. Deleting the slot's profile 2 opens the popup, and the playthrough file is removed
 * only when confirm is clicked, not on cancel.
 */
using System.IO;
using N_game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class Confirmation_Dialogue_Tests {

	/// <summary>
	/// Adds a child button whose click calls the named method on target through a persistent
	/// listener, as a button saved in a scene would.
	/// </summary>
	private static GameObject button(GameObject parent, Object target, string method) {
		GameObject go = new GameObject(method);
		go.transform.SetParent(parent.transform, false);
		go.AddComponent<Button>().onClick.add_persistent_listener(target, method);
		return go;
	}

	[Fact]
	public void deleting_a_profile_waits_for_the_confirm_button_and_cancel_keeps_it() {
		string save = Path.Combine(Path.Combine(Test_Setup.ensure(), "persist"), "profile2_playthrough.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(save));
		File.WriteAllText(save, "saved");
		Player_Loop.reset();
		GameObject popup = new GameObject("confirmation");
		UI_Confirmation_Dialogue dialogue = popup.AddComponent<UI_Confirmation_Dialogue>();
		GameObject confirm = button(popup, dialogue, "on_confirm_button_click");
		GameObject cancel = button(popup, dialogue, "on_cancel_button_click");
		// Hidden until the slot asks for confirmation.
		popup.SetActive(false);
		UI_Profile_Slot slot = new GameObject("slot").AddComponent<UI_Profile_Slot>();
		// Profile 2 with data, wired to this dialogue, plus the label objects the slot needs.
		Test_Board.set(slot, "m_profile_index", 2);
		Test_Board.set(slot, "m_has_data", true);
		Test_Board.set(slot, "m_confirmation_dialogue", dialogue);
		Test_Board.set(slot, "m_wreath_labels", new GameObject("wreath"));
		Test_Board.set(slot, "m_label", new GameObject("label").AddComponent<Text>());
		Test_Board.set(slot, "m_select_button_label", new GameObject("select").AddComponent<Text>());

		slot.on_delete();
		Assert.True(popup.activeSelf);
		EventSystem.click(cancel);
		Assert.False(popup.activeSelf);
		// With the popup closed, the confirm click is not delivered, so the save stays.
		Assert.False(EventSystem.click(confirm));
		Assert.True(File.Exists(save));

		slot.on_delete();
		// This time confirm is clicked while the popup is open, which closes it and deletes
		// profile 2's playthrough.
		EventSystem.click(confirm);
		Assert.False(popup.activeSelf);
		Assert.False(File.Exists(save));
	}
}
