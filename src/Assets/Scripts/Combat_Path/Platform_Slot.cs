using System.Collections.Generic;

namespace N_combat_path {
	// A place of the level that can hold a platform, as the level data sets it up.
	public class Platform_Slot {
		private Combat_Path_Data.Platform_Slot_Data m_data;
		private Platform m_platform;

		public Platform_Slot(Combat_Path_Data.Platform_Slot_Data data) {
			m_data = data;
		}

		public string get_id() {
			return m_data.id;
		}

		public Game_Position get_position() {
			return m_data.position;
		}

		public E_Direction get_direction() {
			return m_data.direction;
		}

		public List<Platform_Slot_Effect> get_effects() {
			return m_data.effects;
		}

		public Platform get_platform() {
			return m_platform;
		}

		public void set_platform(Platform platform) {
			m_platform = platform;
		}

		// where the inhabitant of the platform stands: its height above the slot
		public Game_Position get_platform_position() {
			Game_Position position = m_data.position;
			if (m_platform != null) {
				position.y += m_platform.get_height();
			}
			return position;
		}
	}
}
