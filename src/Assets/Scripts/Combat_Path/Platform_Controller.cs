/*
 * Owns the level's platform slots and the platforms instantiated in them; GS() gives the instance
 * that woke last, or null once it is destroyed. initialize destroys the current platforms,
 * rebuilds the slots from level data and loads each platform the data names. Loading places and
 * turns the new platform at its slot, installs its tile cap and stores it in the slot.
 * get_effect_timeline turns every slot's effects into clips that all start at time 0. For each
 * inhabitant a platform carries, it also records where the inhabitant leaves from and where it
 * arrives.
 */
using System.Collections.Generic;
using UnityEngine;

using N_application;

namespace N_combat_path {
	// The platform slots of the level, the platforms loaded in them and the moves their effects make.
	public class Platform_Controller : MonoBehaviour {
		/// <summary>
		/// Seconds per tile of horizontal distance; a leg of a route never takes less than one
		/// tile's time.
		/// </summary>
		[SerializeField] private float m_travel_time_per_tile = 0.5f;

		private static Platform_Controller m_self_reference;

		private List<Platform_Slot> m_slots = new List<Platform_Slot>();

		void Awake() {
			m_self_reference = this;
		}

		void OnDestroy() {
			m_self_reference = null;
		}

		public static Platform_Controller GS() {
			return m_self_reference;
		}

		public void initialize(List<Combat_Path_Data.Platform_Slot_Data> slot_data_list) {
			// Runs before the slot list is replaced, because it walks the old slots to destroy
			// their platforms.
			remove_all_platforms();
			m_slots = new List<Platform_Slot>();
			foreach (Combat_Path_Data.Platform_Slot_Data slot_data in slot_data_list) {
				m_slots.Add(new Platform_Slot(slot_data));
				if (slot_data.platform_to_spawn != null) {
					load_platform_in_slot(slot_data.platform_to_spawn, slot_data.id);
				}
			}
		}

		public List<Platform_Slot> get_platform_slots() {
			return m_slots;
		}

		public Platform_Slot get_platform_slot(string slot_id) {
			foreach (Platform_Slot slot in m_slots) {
				if (slot.get_id() == slot_id) {
					return slot;
				}
			}
			return null;
		}

		public void load_platform_in_slot(Platform prefab, string slot_id) {
			// slot_id must name a slot already in m_slots.
			Platform_Slot slot = get_platform_slot(slot_id);
			Platform platform = Instantiate(prefab);
			platform.set_prefab(prefab);
			platform.set_position(Base_Level.GS().get_world_position(slot.get_position()));
			// The slot's direction is counted in clockwise quarter turns from Up, each worth 90
			// degrees of yaw.
			platform.set_rotation(90.0f * Base_Level.get_CW_rotations_between(E_Direction.Up, slot.get_direction()));
			Tile_Cap_Controller.GS().install_tile_cap_on_platform(platform);
			slot.set_platform(platform);
		}

		public void remove_platform_in_slot(string slot_id) {
			Platform_Slot slot = get_platform_slot(slot_id);
			if (slot.get_platform() != null) {
				Destroy(slot.get_platform().gameObject);
				slot.set_platform(null);
			}
		}

		public void remove_all_platforms() {
			foreach (Platform_Slot slot in m_slots) {
				remove_platform_in_slot(slot.get_id());
			}
		}

		public bool has_platform_at_position(Game_Position position) {
			return get_platform_at_position(position) != null;
		}

		// the platform whose inhabitant would stand on 'position'
		public Platform get_platform_at_position(Game_Position position) {
			foreach (Platform_Slot slot in m_slots) {
				if (slot.get_platform() != null && slot.get_platform_position() == position) {
					return slot.get_platform();
				}
			}
			return null;
		}

		// The moves of the slot effects, all starting together: each platform named by an effect goes, with its inhabitant, into the effect's slot.
		public Timeline get_effect_timeline(ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependencies) {
			Timeline timeline = new Timeline();
			foreach (Platform_Slot destination in m_slots) {
				foreach (Platform_Slot_Effect effect in destination.get_effects()) {
					List<Platform_Slot> route = new List<Platform_Slot>();
					if (effect.type == E_Platform_Slot_Effect_Type.EPSET_Translate_Multi) {
						// Steps are added last to first, so the last step's slot is where the
						// platform starts; steps [A, B, C] give the route C, B, A, destination.
						for (int i = effect.translate_multi_steps.Count - 1; i >= 0; --i) {
							route.Add(get_platform_slot(effect.translate_multi_steps[i].slot_id));
						}
					} else {
						route.Add(get_platform_slot(effect.slot_id));
					}
					route.Add(destination);

					// route[0] is the start slot; if it has no platform, nothing moves and the
					// effect is skipped.
					Platform_Slot source = route[0];
					Platform platform = source.get_platform();
					if (platform == null) {
						continue;
					}

					// Read from where the start slot's inhabitant stands, before anything moves;
					// it may be null.
					Actor inhabitant = Base_Level.GS().get_inhabitant(source.get_platform_position());
					Vector3[] world_positions = new Vector3[route.Count];
					float[] durations = new float[route.Count - 1];
					for (int i = 0; i < route.Count; ++i) {
						world_positions[i] = Base_Level.GS().get_world_position(route[i].get_position());
						if (i > 0) {
							// With the default 0.5, a leg 3 tiles long takes 1.5 s, and a leg of
							// distance 0 still takes 0.5 s.
							durations[i - 1] = m_travel_time_per_tile * Mathf.Max(1, Base_Level.get_horizontal_distance(route[i - 1].get_position(), route[i].get_position()));
						}
					}

					Timeline_Clip clip;
					if (effect.type == E_Platform_Slot_Effect_Type.EPSET_Rotate) {
						// A rotation uses only the first leg's duration, from the source to the
						// destination.
						clip = new Move_Platform_Clip(inhabitant, source, destination, durations[0]);
					} else {
						clip = new Move_Platform_Multi_Clip(inhabitant, source, destination, world_positions, durations);
					}
					timeline.add_clip(0, clip);

					if (inhabitant != null) {
						Game_Position arrival = destination.get_position();
						// The inhabitant stands on the platform, so it arrives at the destination
						// slot raised by the platform's height.
						arrival.y += platform.get_height();
						dependencies.add_specific_actor_dependency(0, inhabitant, source.get_platform_position());
						// The move is recorded at the clip's end time, from the inhabitant's old
						// standing position to its arrival.
						position_sequence.add_event(clip.get_duration(), inhabitant, source.get_platform_position(), arrival);
					}
				}
			}
			return timeline;
		}
	}
}
