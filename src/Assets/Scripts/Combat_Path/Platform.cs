using UnityEngine;
using N_game;

namespace N_combat_path {
	// A moving piece of ground, loaded from Platforms/<name> into a Platform_Slot.
	public class Platform : MonoBehaviour {
		[SerializeField] private int m_height;
		[SerializeField] private AudioClip m_move_audio_clip;
		[SerializeField] private Sound_Manager_Anim_Event_Helper m_sound_event_helper;

		private Platform m_prefab;
		private Tile_Cap m_tile_cap;

		public Platform get_prefab() {
			return m_prefab;
		}

		public void set_prefab(Platform prefab) {
			m_prefab = prefab;
		}

		// in blocks, from the slot's position to where its inhabitant stands
		public int get_height() {
			return m_height;
		}

		public AudioClip get_move_audio_clip() {
			return m_move_audio_clip;
		}

		public Sound_Manager_Anim_Event_Helper get_sound_event_helper() {
			return m_sound_event_helper;
		}

		public Tile_Cap get_tile_cap() {
			return m_tile_cap;
		}

		public void set_tile_cap(Tile_Cap tile_cap) {
			m_tile_cap = tile_cap;
		}

		public void set_position(Vector3 world_position) {
			transform.position = world_position;
		}

		// degrees about the vertical, clockwise from Up
		public void set_rotation(float rotation) {
			transform.localRotation = Quaternion.Euler(0.0f, rotation, 0.0f);
		}

		// carries the model along with the platform
		public void attach_model(GameObject model) {
			model.transform.SetParent(transform, true);
		}
	}
}
