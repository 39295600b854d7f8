/*
 * Gets added to each destination button at runtime. In Awake it finds the nearest
 * UI_Geographic_Map on its own object or a parent; on a click it passes its own GameObject to that
 * map, or does nothing if Awake found no map.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace N_social_hub_ui {
	// NOTE: used by UI_Geographic_Map to determine which destination has been
	// selected
	//------------------------------------------------------------------------
	public class UI_Geographic_Map_Destination_Helper : MonoBehaviour, IPointerClickHandler {
		private UI_Geographic_Map m_map;

		//---------------------------------------------------
		private void Awake() {
			Component map = gameObject.GetComponentInParent(typeof(UI_Geographic_Map));
			m_map = map as UI_Geographic_Map;
		}

		//---------------------------------------------------
		public void OnPointerClick(PointerEventData data) {
			if (m_map != null) {
				m_map.select_destination(this.gameObject);
			}
		}
	}
}
