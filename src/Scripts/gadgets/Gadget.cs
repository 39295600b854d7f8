/*
 * Holds one placed gadget's info, owner, tile and trigger countdown, plus its visible part. That
 * part is either a model instantiated and parented to the gadget, or a particle spawned through
 * Particle_Controller. initialize must be called before anything else, because every other method
 * reads m_info. Each turn, on_begin_turn and on_end_turn count down m_turns_to_delay for delayed
 * triggers, and is_triggered_on_turn_begin and is_triggered_on_turn_end report when that count is
 * zero. get_effect_timeline turns the info's effect into a Timeline when the gadget fires.
 */
using N_application;
using UnityEngine;

namespace N_combat_path {
	public class Gadget : MonoBehaviour {
		private Gadget_Info m_info;
		private Actor m_owner;
		private Game_Position m_position;
		private bool m_is_dynamic;
		/// <summary>
		/// Set to -1 for non-delayed triggers. Otherwise it counts down to 0, the turn the gadget
		/// fires, then wraps back to the info's turn delay.
		/// </summary>
		private int m_turns_to_delay;

		private GameObject m_model;
		private Particle m_particle;

		public void initialize(Gadget_Info info, Actor owner, Game_Position position, bool is_dynamic_gadget, bool is_planning_gadget) {
			m_info = info;
			m_owner = owner;
			m_position = position;
			m_is_dynamic = is_dynamic_gadget;

			// Planning gadgets use the controller's shared planning prefab. Other gadgets use the
			// info's model or, if it has none, a particle at the tile.
			if (is_planning_gadget) {
				m_model = Instantiate<GameObject>(Combat_Path.GS().get_gadget_controller().get_planning_gadget_prefab());
			} else {
				var model_to_create = m_info.get_model_prefab();
				if (model_to_create != null) {
					m_model = Instantiate<GameObject>(model_to_create);
				} else {
					m_particle = Particle_Controller.GS().spawn(info.get_particle_type(), position);
				}
			}
			if (m_model != null) {
				m_model.transform.SetParent(transform);
			}

			// Example with a turn delay of 2: a delayed turn-end gadget starts at 1 and reads 0
			// after one on_end_turn. A delayed turn-begin gadget starts at 2 and reads 0 after two
			// on_begin_turn calls.
			if (m_info.get_trigger_type() == Gadget_Info.E_Trigger_Type.ETT_on_delayed_turn_end) {
				m_turns_to_delay = m_info.get_turn_delay() - 1;
			} else if (m_info.get_trigger_type() == Gadget_Info.E_Trigger_Type.ETT_on_delayed_turn_begin) {
				m_turns_to_delay = m_info.get_turn_delay();
			} else {
				m_turns_to_delay = -1;
			}
		}

		public void shut_down() {
			// The model is only forgotten here; because it is parented to this object, it is
			// destroyed along with it. The particle is not parented, so it is stopped explicitly.
			m_model = null;
			if (m_particle != null) {
				m_particle.stop();
				m_particle = null;
			}
		}

		/// <summary>
		/// Replaces the countdown that initialize computed with a stored value.
		/// </summary>
		public void override_parameters_on_load(int turns_to_delay) {
			m_turns_to_delay = turns_to_delay;
		}

		public Gadget_Info get_gadget_info() {
			return m_info;
		}

		public Actor get_owner() {
			return m_owner;
		}

		public Game_Position get_position() {
			return m_position;
		}

		public void set_model_position(Vector3 world_position) {
			if (m_model != null) {
				m_model.transform.position = world_position;
			}
			if (m_particle != null) {
				// The particle receives the world position as its local position.
				m_particle.transform.localPosition = world_position;
			}
		}

		public void set_model_visibility(bool should_be_visible) {
			if (m_model != null) {
				m_model.gameObject.SetActive(should_be_visible);
			}
			if (m_particle != null) {
				m_particle.gameObject.SetActive(should_be_visible);
			}
		}

		public void set_position(Game_Position position) {
			m_position = position;
			// The same world position from Base_Level feeds both the gadget's transform and its
			// model or particle.
			transform.localPosition = Base_Level.GS().get_world_position(position);
			set_model_position(Base_Level.GS().get_world_position(position));
		}

		public bool get_is_dynamic() {
			return m_is_dynamic;
		}

		public int get_turns_to_delay() {
			return m_turns_to_delay;
		}

		public Timeline get_effect_timeline() {
			var actor_position_sequence = new Actor_Position_Sequence();
			var dependencies = new Timeline_Dependency_List();
			var timeline = new Timeline();
			// The cleanup and trigger-particle clips go at time 0. The effect's own timeline
			// starts at the info's effect delay and uses this tile as both source and target. The
			// position sequence and dependencies it fills are local and then dropped.
			if (m_info.get_should_clean_up_when_triggered()) {
				var clip = new Remove_Gadget_Clip(m_info, m_position, m_owner);
				timeline.add_clip(0, clip);
			}
			if (m_info.get_trigger_particle() != E_Particle_Type.EPT_INVALID) {
				var particle_clip = new Spawn_Particle_Clip(m_info.get_trigger_particle(), m_position);
				timeline.add_clip(0, particle_clip);
			}
			timeline.add_timeline(m_info.get_effect_delay(), m_info.get_effect().get_effect_timeline(m_owner, m_position, m_position, ref actor_position_sequence, ref dependencies));
			return timeline;
		}

		public bool is_visible(Actor observer) {
			var gadget_visibility = m_info.get_visibility();
			// True only when the gadget has an owner on the observer's team, so an ownerless
			// gadget counts as not the observer's own for EGV_enemy.
			bool have_own_abilities = m_owner != null && m_owner.get_team() == observer.get_team();
			// The checks run in order and the first matching visibility flag wins. The first two
			// depend only on the observer's team; the last two depend on ownership.
			if (gadget_visibility.Contains(Gadget_Info.E_Gadget_Visibility.EGV_team_player) && observer.get_team() == E_team.player) {
				return true;
			} else if (gadget_visibility.Contains(Gadget_Info.E_Gadget_Visibility.EGV_team_enemy) && observer.get_team() == E_team.enemy_npc) {
				return true;
			} else if (have_own_abilities && gadget_visibility.Contains(Gadget_Info.E_Gadget_Visibility.EGV_ally)) {
				return true;
			} else if (!have_own_abilities && gadget_visibility.Contains(Gadget_Info.E_Gadget_Visibility.EGV_enemy)) {
				return true;
			} else {
				return false;
			}
		}

		public void on_begin_turn() {
			if (m_info.get_trigger_type() == Gadget_Info.E_Trigger_Type.ETT_on_delayed_turn_begin) {
				reduce_turn_delay();
			}
		}

		public void on_end_turn() {
			if (m_info.get_trigger_type() == Gadget_Info.E_Trigger_Type.ETT_on_delayed_turn_end) {
				reduce_turn_delay();
			}
		}

		public bool is_triggered_on_entry() {
			return m_info.get_trigger_type() == Gadget_Info.E_Trigger_Type.ETT_on_enter;
		}

		public bool is_triggered_on_turn_begin() {
			switch (m_info.get_trigger_type()) {
				case Gadget_Info.E_Trigger_Type.ETT_on_turn_begin:
					return true;
				case Gadget_Info.E_Trigger_Type.ETT_on_delayed_turn_begin:
					return m_turns_to_delay == 0;
				default:
					return false;
			}
		}

		public bool is_triggered_on_turn_end() {
			switch (m_info.get_trigger_type()) {
				case Gadget_Info.E_Trigger_Type.ETT_on_turn_end:
					return true;
				case Gadget_Info.E_Trigger_Type.ETT_on_delayed_turn_end:
					return m_turns_to_delay == 0;
				default:
					return false;
			}
		}

		private void reduce_turn_delay() {
			// Called only for delayed trigger types. Going below 0 resets the count to the full
			// turn delay; with a delay of 2 it runs 2, 1, 0 (fires), then 2 again.
			--m_turns_to_delay;
			if (m_turns_to_delay < 0) {
				m_turns_to_delay = m_info.get_turn_delay();
			}
		}
	}
}
