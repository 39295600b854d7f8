/*
 * Asset describing a gadget's configuration, exposed through read-only getters. It holds what
 * triggers the gadget and the effect, delay and particle it triggers, together with its gadget and
 * model prefabs. It also holds its visibility categories, turn delay, platform-related flags and
 * whether it is cleaned up once triggered.
 */
using UnityEngine;
using System.Collections.Generic;

namespace N_combat_path {

//#//////////////////////////////////////////////////////////////////////////##//
//#//////////////////////////////////////////////////////////////////////////##//

public class Gadget_Info : ScriptableObject {
	public enum E_Trigger_Type
	{
		ETT_on_enter,
		ETT_on_turn_end,
		ETT_on_delayed_turn_end,
		ETT_on_special,
		ETT_on_turn_begin,
		ETT_on_delayed_turn_begin
	}

	[SerializeField] private E_Trigger_Type m_trigger_type;
	[SerializeField] private Effect m_effect_to_trigger;
	[SerializeField] private int m_effect_delay;
	/// <summary>
	/// Defaults to EPT_INVALID, the same as m_particle_type.
	/// </summary>
	[SerializeField] private E_Particle_Type m_particle_to_trigger = E_Particle_Type.EPT_INVALID;
	[SerializeField] private Gadget m_gadget_prefab;
	[SerializeField] private GameObject m_model_prefab;

	/// <summary>
	/// Values start at 1, so a default of 0 matches no member.
	/// </summary>
	public enum E_Gadget_Visibility
	{
		EGV_ally = 1,
		EGV_enemy = 2,
		EGV_team_player = 3,
		EGV_team_enemy = 4
	}

	[SerializeField] private List<E_Gadget_Visibility> m_visibility;
	[SerializeField] private E_Particle_Type m_particle_type = E_Particle_Type.EPT_INVALID;
	[SerializeField] private int m_turn_delay_count;
	[SerializeField] private bool m_is_blocked_by_platform = true;
	[SerializeField] private bool m_follows_platform = true;

	[SerializeField] private bool m_should_clean_up_when_triggered;

	public E_Trigger_Type get_trigger_type() { return m_trigger_type; }
	public Effect get_effect() { return m_effect_to_trigger; }
	public int get_effect_delay() { return m_effect_delay; }
	public E_Particle_Type get_trigger_particle() { return m_particle_to_trigger; }
	public Gadget get_gadget_prefab() { return m_gadget_prefab; }
	public GameObject get_model_prefab() { return m_model_prefab; }
	public E_Particle_Type get_particle_type() { return m_particle_type; }
	/// <summary>
	/// Returns the serialized list itself, so changes a caller makes also change this asset's data.
	/// </summary>
	public List<E_Gadget_Visibility> get_visibility() { return m_visibility; }
	public int get_turn_delay() { return m_turn_delay_count; }
	public bool get_is_blocked_by_platform() { return m_is_blocked_by_platform; }
	public bool get_follows_platform() { return m_follows_platform; }
	public bool get_should_clean_up_when_triggered() { return m_should_clean_up_when_triggered; }
}  // End of class Gadget_Info

//#//////////////////////////////////////////////////////////////////////////##//
//#//////////////////////////////////////////////////////////////////////////##//

}  // End of namespace N_combat_path
