using UnityEngine;
using UnityEngine.UI;
using N_game;

public class UI_Objective_Panel : MonoBehaviour {
	/////////////////////////////////////////
	// Inspector Visible
	[SerializeField]
	private UI_Objective_Icon[]	m_icons;

	/// <summary>
	/// Resets every assigned icon on Awake, so each starts unhighlighted and unfilled.
	/// </summary>
	private void Awake()
	{
		foreach (UI_Objective_Icon icon in m_icons)
		{
			icon.reset();
		}
	}
}
