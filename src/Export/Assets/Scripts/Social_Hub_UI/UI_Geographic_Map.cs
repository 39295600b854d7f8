/*
 * Keeps a list of destinations, each an id paired with a button object. Awake hides the map root
 * and every button and attaches a click helper to each button, which reports clicks back through
 * select_destination. get_selected_destination turns the chosen index back into an id.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace N_social_hub_ui {

	//-----------------------------------------------------
	public class UI_Geographic_Map : MonoBehaviour {

		//-----------------------------------------------------
		[System.Serializable]
		public struct Destination {
			public string id;
			public GameObject button;
		}

		//-----------------------------------------------------
		[SerializeField] private GameObject m_visuals_root;
		/// <summary>
		/// The selected index refers to positions in this list, so its order matters.
		/// </summary>
		[SerializeField] private List<Destination> m_destinations;

		private int m_selected_destination_index;
		
		//-----------------------------------------------------
		private void Awake() {
			m_visuals_root.SetActive(false);
			foreach (Destination destination in m_destinations) {
				// The helper finds this map with GetComponentInParent, so each button must sit
				// beneath this object for its clicks to reach select_destination.
				destination.button.AddComponent<UI_Geographic_Map_Destination_Helper>();
				destination.button.SetActive(false);
			}
		}

		//-----------------------------------------------------
		public void toggle_visible() {
			set_visible(!m_visuals_root.activeSelf);
		}
		
		//-----------------------------------------------------
		public void set_visible(bool visible) {
		}
		
		//-----------------------------------------------------
		public bool is_visible() {
			// Uses activeSelf, so it reports the root's own flag even when a parent is inactive.
			return m_visuals_root.activeSelf;
		}
		
		//-----------------------------------------------------
		public void select_destination(GameObject go) {
			// Searches by object reference; a GameObject that is not a destination button leaves
			// the previous selection unchanged.
			int i = 0;
			foreach (Destination destination in m_destinations) {
				if (go == destination.button) {
					m_selected_destination_index = i;
					break;
				}
				++i;
			}
		}
		
		//-----------------------------------------------------
		public string get_selected_destination() {
			// A negative index returns string.Empty instead of reading the list.
			if (m_selected_destination_index > -1) {
				return m_destinations[m_selected_destination_index].id;
			}

			return string.Empty;
		}
	}
}
