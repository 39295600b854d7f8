/*
 * Keeps every spawned gadget in a map from board position to the gadgets on that tile, plus a
 * separate list of the temporary planning gadgets. initialize must run first, because it creates
 * both collections and spawns the level's starting gadgets with no owner. spawn_gadget,
 * remove_gadget and move_gadget all keep one rule: a position key exists only while its list is
 * non-empty. The query methods walk the map and return new lists. The turn hooks forward to each
 * gadget so that delayed gadgets count down.
 */
using N_combat_path;
using System.Collections.Generic;
using UnityEngine;

public class Gadget_Controller : MonoBehaviour {
	[SerializeField]
	private GameObject m_planning_gadget_prefab;
	[SerializeField]
	private Transform m_anchor;

	/// <summary>
	/// A subset of the gadgets in the map, holding those spawned for planning;
	/// clear_planning_gadgets empties it as a whole.
	/// </summary>
	private List<Gadget> m_planning_gadgets;
	private Dictionary<Game_Position, List<Gadget>> m_position_gadget_map;

	public GameObject get_planning_gadget_prefab() {
		return m_planning_gadget_prefab;
	}

	public Gadget spawn_planning_gadget(Gadget_Info info, Game_Position position, Actor owner, bool is_dynamic_gadget) {
		// The planning flag makes the gadget show the controller's shared planning prefab instead
		// of the info's own model.
		var planning_gadget = spawn_gadget(info, position, owner, is_dynamic_gadget, true);
		m_planning_gadgets.Add(planning_gadget);
		return planning_gadget;
	}

	public void clear_planning_gadgets() {
		foreach (var planning_gadget in m_planning_gadgets) {
			// Each call removes at most one gadget at that tile whose info and owner match this
			// entry and which is also in the planning list. A non-planning gadget with the same
			// info and owner is therefore left in place.
			remove_gadget(planning_gadget.get_gadget_info(), planning_gadget.get_position(), planning_gadget.get_owner(), true);
		}
		// The list is emptied only after the loop, because remove_gadget reads it through Contains
		// while choosing what to remove.
		m_planning_gadgets.Clear();
	}

	public void initialize(List<Combat_Path_Data.Gadget_Data> gadget_data) {
		m_planning_gadgets = new List<Gadget>();
		m_position_gadget_map = new Dictionary<Game_Position, List<Gadget>>();
		foreach (var one_gadget_data in gadget_data) {
			// Starting gadgets have no owner and are neither dynamic nor planning gadgets.
			spawn_gadget(one_gadget_data.info, one_gadget_data.position, null, false, false);
		}
	}

	public void shut_down() {
		clear_planning_gadgets();
		// Keys are copied first because remove_gadget deletes map entries, which would break
		// enumeration of Keys.
		var active_positions = new List<Game_Position>(m_position_gadget_map.Keys);
		foreach (var position in active_positions) {
			// remove_gadget drops at most one gadget per call, so this repeats until the last
			// gadget at the tile removes the key. Null info and a null owner match any gadget.
			while (m_position_gadget_map.ContainsKey(position)) {
				remove_gadget(null, position, null, false);
			}
		}
	}

	public Gadget spawn_gadget(Gadget_Info info, Game_Position position, Actor owner, bool is_dynamic_gadget, bool is_planning_gadget) {
		// The info's prefab must be a Gadget component; otherwise the as-cast gives null.
		var gadget = Instantiate(info.get_gadget_prefab(), Vector3.zero, Quaternion.identity) as Gadget;
		gadget.initialize(info, owner, position, is_dynamic_gadget, is_planning_gadget);
		// Parented under the anchor before set_position writes transform.localPosition, so the
		// board position is applied relative to the anchor.
		gadget.transform.SetParent(m_anchor);
		gadget.set_position(position);
		if (!m_position_gadget_map.ContainsKey(position)) {
			m_position_gadget_map[position] = new List<Gadget>();
		}
		m_position_gadget_map[position].Add(gadget);
		return gadget;
	}

	/// <summary>
	/// Null info or a null owner act as wildcards. The break collects only the first match in the
	/// tile's list, so one call removes one gadget; two identical gadgets on a tile need two calls.
	/// </summary>
	public void remove_gadget(Gadget_Info info, Game_Position position, Actor owner, bool planning_gadgets_only = false) {
		if (m_position_gadget_map.ContainsKey(position)) {
			var position_gadgets = m_position_gadget_map[position];
			var gadgets_to_remove = new List<Gadget>();
			foreach (var position_gadget in position_gadgets) {
				if (info == null || info == position_gadget.get_gadget_info()) {
					if (owner == null || owner == position_gadget.get_owner()) {
						if (!planning_gadgets_only || m_planning_gadgets.Contains(position_gadget)) {
							gadgets_to_remove.Add(position_gadget);
							break;
						}
					}
				}
			}

			foreach (var gadget_to_remove in gadgets_to_remove) {
				position_gadgets.Remove(gadget_to_remove);
				// Dropping the key once its list empties keeps ContainsKey true only for occupied
				// tiles, which the while loop in shut_down relies on.
				if (position_gadgets.Count == 0) {
					m_position_gadget_map.Remove(position);
				}
				// The gadget's shut_down stops its particle; Destroy then removes the object
				// together with its parented model.
				gadget_to_remove.shut_down();
				Destroy(gadget_to_remove.gameObject);
			}
			gadgets_to_remove.Clear();
		}
	}

	public List<Gadget> get_gadgets_for_position(Game_Position position) {
		var gadgets_to_return = new List<Gadget>();
		if (m_position_gadget_map.ContainsKey(position)) {
			foreach (var gadget in m_position_gadget_map[position]) {
				// A gadget whose info marks it as blocked by platform is left out while a platform
				// stands on the tile; every other gadget is returned.
				if (!gadget.get_gadget_info().get_is_blocked_by_platform() ||
					!Platform_Controller.GS().has_platform_at_position(position)) {
					gadgets_to_return.Add(gadget);
				}
			}
		}
		return gadgets_to_return;
	}

	public List<Gadget> get_gadgets_for_gadget_info(Gadget_Info info) {
		var gadgets_to_return = new List<Gadget>();
		foreach (var position_gadgets_pair in m_position_gadget_map.Values) {
			foreach (var gadget in position_gadgets_pair) {
				if (gadget.get_gadget_info() == info) {
					gadgets_to_return.Add(gadget);
				}
			}
		}
		return gadgets_to_return;
	}

	/// <summary>
	/// Delayed turn-begin gadgets are included only on the turn their countdown reads zero.
	/// </summary>
	public List<Gadget> get_triggered_on_turn_begin_gadgets() {
		var gadgets_to_return = new List<Gadget>();
		foreach (var position_gadgets_pair in m_position_gadget_map) {
			foreach (var gadget in position_gadgets_pair.Value) {
				if (gadget.is_triggered_on_turn_begin()) {
					gadgets_to_return.Add(gadget);
				}
			}
		}
		return gadgets_to_return;
	}

	public List<Gadget> get_triggered_on_turn_end_gadgets() {
		var gadgets_to_return = new List<Gadget>();
		foreach (var position_gadgets_pair in m_position_gadget_map) {
			foreach (var gadget in position_gadgets_pair.Value) {
				if (gadget.is_triggered_on_turn_end()) {
					gadgets_to_return.Add(gadget);
				}
			}
		}
		return gadgets_to_return;
	}

	public List<Gadget> get_dynamic_gadgets() {
		var gadgets_to_return = new List<Gadget>();
		foreach (var position_gadgets_pair in m_position_gadget_map) {
			foreach (var gadget in position_gadgets_pair.Value) {
				if (gadget.get_is_dynamic()) {
					gadgets_to_return.Add(gadget);
				}
			}
		}
		return gadgets_to_return;
	}

	/// <summary>
	/// Moves only the visible model or particle; the gadget's board position and its map entry are
	/// unchanged.
	/// </summary>
	public void move_gadget_model(Gadget gadget, Vector3 world_position) {
		gadget.set_model_position(world_position);
	}

	public void move_gadget(Gadget gadget, Game_Position new_position) {
		// Nothing happens unless the gadget is found in the list stored under its current
		// position. The old key is removed if this empties it, and then the gadget is filed under
		// new_position.
		if (m_position_gadget_map.ContainsKey(gadget.get_position())) {
			var gadgets = m_position_gadget_map[gadget.get_position()];
			if (gadgets.Contains(gadget)) {
				gadgets.Remove(gadget);
				if (gadgets.Count == 0) {
					m_position_gadget_map.Remove(gadget.get_position());
				}

				gadget.set_position(new_position);
				if (!m_position_gadget_map.ContainsKey(new_position)) {
					m_position_gadget_map[new_position] = new List<Gadget>();
				}
				m_position_gadget_map[new_position].Add(gadget);
			}
		}
	}

	/// <summary>
	/// Each gadget counts down only if its trigger type is the matching delayed kind.
	/// </summary>
	public void on_begin_turn() {
		foreach (var position_gadgets_pair in m_position_gadget_map) {
			foreach (var gadget in position_gadgets_pair.Value) {
				gadget.on_begin_turn();
			}
		}
	}

	public void on_end_turn() {
		foreach (var position_gadgets_pair in m_position_gadget_map) {
			foreach (var gadget in position_gadgets_pair.Value) {
				gadget.on_end_turn();
			}
		}
	}
}
