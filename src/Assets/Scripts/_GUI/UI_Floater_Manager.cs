/*
 * Queues floating text popups for damage, healing and resource-change events and releases them in
 * arrival order, at most one per frame and no sooner than m_spawn_delay milliseconds after the
 * previous one. The spawn_floater_for_* methods only pick a color, direction and text and append
 * an entry to m_spawn_queue. Update pops the oldest entry and hands it to a floater from
 * get_floater_instance. Floaters are pooled: a finished floater calls notify_floater_complete,
 * which hides it and moves it back to the inactive list for reuse. Awake must run before any spawn
 * call, since it creates the lists.
 */
using UnityEngine;
using System.Collections.Generic;
using N_game;

namespace N_combat_path
{
	public class UI_Floater_Manager : MonoBehaviour
	{
		// Constants
		[SerializeField]
		private int                        m_spawn_delay         = 0250; // in millis
	
		// Colors
		[SerializeField]
		private Color                      COLOR_PHYSICAL_DAMAGE;
		[SerializeField]
		private Color                      COLOR_PIERCING_DAMAGE;
		[SerializeField]
		private Color                      COLOR_MAGIC_DAMAGE;
		[SerializeField]
		private Color                      COLOR_COLLISION_DAMAGE;
		[SerializeField]
		private Color                      COLOR_COMBO_DAMAGE;
		[SerializeField]
		private Color                      COLOR_HEALING;
		[SerializeField]
		private Color                      COLOR_RESOURCE_UP;
		[SerializeField]
		private Color                      COLOR_RESOURCE_DOWN;
		
		// Components
		[SerializeField]
		private GameObject                 m_floater_prefab;
		private List<UI_Floater>           m_active_list;
		private List<UI_Floater>           m_inactive_list;
		/// <summary>
		/// Countdown in milliseconds; Awake starts it at -1 so the first queued entry spawns on the
		/// first Update.
		/// </summary>
		private int                        m_time_until_next_spawn;
		private bool                       m_is_ready_to_spawn;
		private List<Spawn_Queue_Entry>    m_spawn_queue;
		
		private void Awake ()
		{
			m_active_list           = new List<UI_Floater> ();
			m_inactive_list         = new List<UI_Floater> ();
			m_spawn_queue           = new List<Spawn_Queue_Entry> ();
			m_time_until_next_spawn = -1;
			m_is_ready_to_spawn     = true;
		}
		
		public void spawn_floater_for_damage_event (Event_Listener.event_damage_dealt e)
		{
			// Get the float color
			Color c = COLOR_PHYSICAL_DAMAGE;
			// Collision category wins over damage type, and any type other than Piercing or Magic
			// keeps the physical color.
			if (e.category == E_Damage_Category.Collision) {
				c = COLOR_COLLISION_DAMAGE;
			} else if (e.type == E_Damage_Type.Piercing) {
				c = COLOR_PIERCING_DAMAGE;
			} else if (e.type == E_Damage_Type.Magic) {
				c = COLOR_MAGIC_DAMAGE;
			}

			Vector3 source_position = Vector3.zero;
			// Without a usable source, the source point sits one unit below the target, so dir
			// becomes (0,-1,0) and the text drifts downward.
			if (e.source == null || e.source.get_position() == Game_Position.INVALID) {
				// No override, so default to under the target
				source_position = Base_Level.GS ().get_world_position(e.target.get_position());
				source_position += new Vector3(0.0f, -1.0f, 0.0f);
			} else {
				source_position = Base_Level.GS ().get_world_position(e.source.get_position());
			}
			Vector3 target_position = Base_Level.GS ().get_world_position(e.target.get_position());
			// If source and target share a world position the difference is zero and Unity's
			// normalized yields Vector3.zero.
			Vector3 dir = (source_position - target_position).normalized;
			bool shouldBold = false;
			// Bold only when modifiers raised the damage, e.g. 10 unmodified becoming 14; reduced
			// damage stays plain.
			if (e.initial_unmodified_damage < e.damage) {
				shouldBold = true;
			}
			// Damage 14 gives the text "-14"; 750 is the duration handed to UI_Floater.initialize.
			m_spawn_queue.Add (new Spawn_Queue_Entry (e.target, dir, shouldBold, "-" + e.damage.ToString(), c, 750));
		}
		
		public void spawn_floater_for_healing_event (Event_Listener.event_healing_dealt e)
		{
			// Get the float color
			Color c = COLOR_HEALING;
			Vector3 dir = Vector3.up;
			m_spawn_queue.Add (new Spawn_Queue_Entry (e.target, dir, false, "+" + e.healing.ToString(), c, 750));
		}
		
		public void spawn_floater_for_resource_event (Event_Listener.event_resource_updated e)
		{
			// A zero delta queues nothing.
			if (Mathf.Abs (e.delta_value) > 0.0f) {
				// Get the float color
				Color c = COLOR_RESOURCE_UP;
				if (e.delta_value < 0.0f) {
					c = COLOR_RESOURCE_DOWN;
				}
				Vector3 dir = Vector3.up;
				// Negative values already carry their minus sign from ToString, so only positives
				// get a prefix: 5 gives "+5", -3 gives "-3".
				string val = ((e.delta_value > 0.0f)? "+" : string.Empty) + e.delta_value.ToString();
				m_spawn_queue.Add (new Spawn_Queue_Entry (e.owner, dir, false, val, c, 750));
			}
		}

		/// <summary>
		/// Called back by floaters, which receive this manager through set_manager when first
		/// instantiated.
		/// </summary>
		public void notify_floater_complete (UI_Floater floater)
		{
			floater.gameObject.SetActive(false);
			m_active_list.Remove (floater);
			m_inactive_list.Add (floater);
		}

		private void Update ()
		{
			// Check to see if spawning is allowed
			m_time_until_next_spawn -= (int)(0001.0f * Time.deltaTime * 1000.0f);
			if (m_time_until_next_spawn < 0) {
				m_is_ready_to_spawn = true;
			}

			// Examine the spawn queue
			if (m_spawn_queue.Count > 0 && m_is_ready_to_spawn) {
				// Pop the entry from the list
				Spawn_Queue_Entry entry = m_spawn_queue[0];
				m_spawn_queue.RemoveAt (0);
				
				// Activate a floater for that entry
				UI_Floater floater = get_floater_instance ();
				floater.initialize (entry.target, entry.direction, entry.should_be_bold, entry.text, entry.color, entry.duration);
				
				// Reset the time
				m_time_until_next_spawn = m_spawn_delay;
				m_is_ready_to_spawn = false;
			}
		}
		
		private UI_Floater get_floater_instance ()
		{
			UI_Floater floater = null;
			if (m_inactive_list.Count > 0) {
				// Takes the last inactive floater so RemoveAt does not shift the list.
				floater = m_inactive_list[m_inactive_list.Count - 1];
				m_inactive_list.RemoveAt (m_inactive_list.Count - 1);
				floater.gameObject.SetActive(true);
			} else {
				GameObject go = GameObject.Instantiate(m_floater_prefab, Vector3.zero, Quaternion.identity) as GameObject;
				// Passing false keeps the prefab's local transform values relative to this object.
				go.transform.SetParent (this.transform, false);
				floater = go.GetComponent<UI_Floater>();
				floater.set_manager (this);
			}
			m_active_list.Add (floater);
			return floater;
		}
		
		/// <summary>
		/// Holds the arguments for UI_Floater.initialize until Update spawns the entry.
		/// </summary>
		private struct Spawn_Queue_Entry {
			public Actor target;
			public Vector3 direction;
			public bool should_be_bold;
			public string text;
			public Color color;
			public int duration;
			
			public Spawn_Queue_Entry(Actor target, Vector3 direction, bool should_be_bold, string text, Color color, int duration) {
				this.target = target;
				this.direction = direction;
				this.should_be_bold = should_be_bold;
				this.text = text;
				this.color = color;
				this.duration = duration;
			}
		}
	}
}
