/*
 * Shows an actor's attack damage type and armor type as uppercase text from the UI string table,
 * or hides the panel when given no actor. LateUpdate mirrors the panel horizontally whenever its
 * world x scale is positive.
 */
using UnityEngine;
using UnityEngine.UI;
using N_game;
using N_application;

namespace N_combat_path {
	public class UI_Info_Panel : MonoBehaviour {
		[SerializeField]
		private GameObject m_damage_anchor = null;
		[SerializeField]
		private Text m_damage_info         = null;
		[SerializeField]
		private GameObject m_armor_anchor = null;
		[SerializeField]
		private Text m_armor_info         = null;
		
		public void set_actor(Actor actor)
		{
			if (actor == null) {
				this.gameObject.SetActive(false);
			} else {
				string id = String_Table_Constants.get_table_id(E_String_Table.EST_UI);
				// Set the damage type
				if (m_damage_info != null) {
					Ability_Info[] abilities = actor.get_abilities ();
					// The ability at index 1 is taken as the attack; with fewer than two abilities
					// the damage anchor is hidden, and a null ability or wrapper leaves the
					// previous text.
					if (abilities.Length > 1) {
						Ability_Info attack_ability = abilities[1];
						if (attack_ability != null) {
							Effect_Control_Wrapper ecw = attack_ability.get_ability(actor);
							if (ecw != null) {
								// The damage type's enum value indexes C_DAMAGE_TYPES to get the
								// string id.
								string id_damage_type = UI_Action_Detail.C_DAMAGE_TYPES[(int)ecw.get_ability_damage_type()];
								m_damage_info.text = String_Table.look_up (id, id_damage_type).ToUpper();
							}
						}
					} else {
						m_damage_anchor.SetActive(false);
					}
				}
				
				// Set the armor type
				if (m_armor_info != null) {
					// Only the first defensive type is shown.
					string id_armor_type = UI_Action_Detail.C_DEFENSE_TYPES[(int)actor.m_defensive_types[0]];
					m_armor_info.text = String_Table.look_up(id, id_armor_type).ToUpper();
				}
				
				// Special case: for Gaia, move it up by a little extra
				Character_Definition cd = actor.get_character_definition();
				// The offset adds to the current position, so each call for this character raises
				// both anchors another 140 units.
				if (cd != null && cd.get_name () != null && cd.get_name().Equals("Gaia")) {
					Vector3 tmp = m_damage_anchor.transform.localPosition;
					m_damage_anchor.transform.localPosition = tmp + new Vector3(0, 140, 0);
					tmp = m_armor_anchor.transform.localPosition;
					m_armor_anchor.transform.localPosition = tmp + new Vector3(0, 140, 0);
				}
			}
		}
		
		public void set_visible(bool value)
		{
			this.gameObject.SetActive (value);
		}
		
		private void LateUpdate() {
			if (this.gameObject.activeSelf) {
				// Scale fixes (for some reason, SetActive() resets the scale)
				Vector3 scale = this.transform.lossyScale;
				// Flips local x only while world x is positive, e.g. local (1,1,1) under an
				// unflipped parent becomes (-1,1,1); once negative it is left alone.
				if (scale.x > 0.0f) {
					Vector3 current_local_scale = this.transform.localScale;
					current_local_scale.Scale (new Vector3(-1.0f, 1.0f, 1.0f));
					this.transform.localScale = current_local_scale;
				}
			}
		}
	}
}
