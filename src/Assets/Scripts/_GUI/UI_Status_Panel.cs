/*
 * Shows one icon per buff category on the selected actor. set_actor copies the actor's current
 * categories, the buff event overrides keep that list in step for buffs on the same actor, and
 * Update rebuilds the icons whenever something marked the panel dirty. Icons are reused in order
 * and surplus categories get clones of the first icon, so the icon list only grows; unused icons
 * are disabled.
 */
using UnityEngine;
using N_extensions;

using N_game;
using System.Collections.Generic;
using UnityEngine.UI;


namespace N_combat_path {
	public class UI_Status_Panel : Event_Listener {
		// Components
		[SerializeField]
		private GameObject                         m_root_object         = null;
		[SerializeField]
		private GameObject                         m_reference_element   = null;
		private Vector3                            m_root_position;
		private Vector3                            m_individual_offset;
		private List<Buff.E_Buff_Category>         m_current_buff_icon_categories = null;
		private List<Image>                        m_current_active_icons         = null;
		
		// Data-Members
		private Actor                              m_actor          = null;
		private bool                               m_is_visible      = false;
		private bool                               m_dirty           = false;
		
		private void Awake() {
			m_current_buff_icon_categories    = new List<Buff.E_Buff_Category> ();
			m_current_active_icons            = new List<Image> (1);
			// The reference element is the seed icon at index 0, which every later clone copies.
			m_current_active_icons.Add(m_reference_element.GetComponent<Image>());
			foreach (Image i in m_current_active_icons) {
				i.enabled = false;
			}
			m_dirty = true;
		}
		
		public void set_actor(Actor actor) {
			if (m_actor != actor) {
				m_current_buff_icon_categories.Clear ();
				// The actor must be non-null whenever it differs from the current one, since its
				// categories are read here.
				m_current_buff_icon_categories.AddRange(actor.get_applied_buff_categories ());
				m_actor = actor;
				m_dirty = true;
			}
		}
		
		public void set_visible(bool value) {
			// Only a real change of visibility marks the panel dirty.
			m_dirty |= value != m_is_visible;
			m_is_visible = value;
		}
		
		private void Update() {
			if (m_dirty) {
				// The root stays hidden while there are no categories, even when visible.
				m_root_object.SetActive(m_is_visible && m_current_buff_icon_categories.Count > 0);
				// When hidden the icons are left as they are and the dirty flag is still cleared;
				// becoming visible marks it dirty again.
				if (m_is_visible) {
					foreach (Image i in m_current_active_icons) {
						i.enabled = false;
					}
					for (int i = 0; i < m_current_buff_icon_categories.Count; i ++) {
						Buff.E_Buff_Category category = m_current_buff_icon_categories[i];
						if (i < m_current_active_icons.Count) {
							// The category's enum value indexes the sprite array on
							// Combat_Path_UI.
							m_current_active_icons[i].sprite = Combat_Path_UI.GS ().m_status_icon_sprites[(int)category];
							m_current_active_icons[i].enabled = true;
						} else {
							// Example: three categories with one icon create two clones, and the
							// list keeps all three afterward.
							GameObject go = GameObject.Instantiate(m_current_active_icons[0].gameObject);
							go.transform.SetParent (m_root_object.transform, false);
							Image new_icon = go.GetComponent<Image>();
							new_icon.sprite = Combat_Path_UI.GS ().m_status_icon_sprites[(int)category];
							new_icon.enabled = true;
							m_current_active_icons.Add (new_icon);
						}
					}
				}
				m_dirty = false;
			}
		}
		
		public override void notify_buff_applied(ref event_buff_applied eba) {
			if (eba.buff.get_buff_actor() == m_actor) {
				foreach (Buff.E_Buff_Category category in eba.buff.get_buff_categories()) {
					// Categories are appended without deduplication, so two buffs of one category
					// show two icons.
					m_current_buff_icon_categories.Add(category);
				}
				m_dirty = true;
			}
		}
		
		public override void notify_buff_removed(ref event_buff_removed ebr) {
			if (ebr.buff.get_buff_actor () == m_actor) {
				foreach (Buff.E_Buff_Category category in ebr.buff.get_buff_categories ()) {
					// Takes out one entry for each category of the removed buff.
					m_current_buff_icon_categories.RemoveLast(category);
				}
				m_dirty = true;
			}
		}
	}
}
