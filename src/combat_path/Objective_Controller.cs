/*
 * Sets up and tracks a combat path's main, bonus and hard objectives plus any achievement
 * objectives. Each is an Objective_Instance component on one shared child GameObject and is
 * registered with the event system. initialize must run first: it creates that GameObject, records
 * which objectives the active player progress already marks complete, and locks the hard objective
 * unless the main one was completed before. initialize_achievement_objectives then adds the
 * achievement instances, and shut_down unregisters everything. The getters compare the recorded
 * progress with live satisfaction, and the buffer methods save and restore the three basic
 * objectives in a fixed order.
 */
using System.Collections.Generic;
using UnityEngine;
using Event_Listener = N_game.Event_Listener;

namespace N_combat_path {
    public class Objective_Controller : MonoBehaviour {

//-------------------------------------------------------------------------------------
        #region members

        private Objective_Instance      m_main_objective;
        private Objective_Instance      m_bonus_objective;
        private Objective_Instance      m_hard_objective;
        
        private Objective_Instance[]    m_achievement_objectives;
        private GameObject              m_objective_root;

        private bool                    m_was_main_objective_satisfied;
        private bool                    m_was_bonus_objective_satisfied;
        private bool                    m_was_hard_objective_satisfied;

        private bool                    m_is_hard_objective_locked;

        private static Objective_Controller m_self_reference;

        #endregion

//-------------------------------------------------------------------------------------
        #region methods

        void Awake() {
            m_self_reference = this;
        }

        public static Objective_Controller GS() { return m_self_reference; }

        #region initialization

        public void initialize(Combat_Path_Data cp_data) {

            m_objective_root = new GameObject("objectives");
            m_objective_root.transform.SetParent(transform);

            N_player_progress_data.Player_Progress_Data player_progress_data = N_player_progress_data.Player_Progress_Data.get_active();

            m_main_objective = m_objective_root.AddComponent<Objective_Instance>();
            m_main_objective.initialize(cp_data.main_objective);
            m_was_main_objective_satisfied = player_progress_data.is_objective_complete(cp_data.id, N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Main);

            m_bonus_objective = m_objective_root.AddComponent<Objective_Instance>();
            m_bonus_objective.initialize(cp_data.bonus_objective);
            m_was_bonus_objective_satisfied = player_progress_data.is_objective_complete(cp_data.id, N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Bonus);

            m_hard_objective = m_objective_root.AddComponent<Objective_Instance>();
            m_hard_objective.initialize(cp_data.hard_objective);
            m_was_hard_objective_satisfied = player_progress_data.is_objective_complete(cp_data.id, N_player_progress_data.Player_Progress_Data.E_Objective_Type.EOT_Hard);

            // For a player who never completed this path's main objective, the hard objective
            // stays locked until unlock_hard_objective is called. Main and bonus are never locked.
            m_is_hard_objective_locked = !m_was_main_objective_satisfied;

            N_game.Event_System.GS().register_listener(m_main_objective);
            N_game.Event_System.GS().register_listener(m_bonus_objective);
            N_game.Event_System.GS().register_listener(m_hard_objective);
        }

        /// <summary>
        /// Needs initialize to have run, because the components go on m_objective_root. shut_down
        /// iterates the array created here, so it expects this method to have been called, even
        /// with an empty array.
        /// </summary>
        public void initialize_achievement_objectives(Objective_Data[] achievement_objective_data) {
            m_achievement_objectives = new Objective_Instance[achievement_objective_data.Length];
            for(int i = 0; i < achievement_objective_data.Length; ++i) {
                m_achievement_objectives[i] = m_objective_root.AddComponent<Objective_Instance>();
                m_achievement_objectives[i].initialize(achievement_objective_data[i]);
                m_achievement_objectives[i].add_satisfaction_callback(on_achievement_objective_satisfied);

                N_game.Event_System.GS().register_listener(m_achievement_objectives[i]);
            }
        }

        private void on_achievement_objective_satisfied(Objective_Instance objective) {
            // Matches by reference, so the index passed to Combat_Path is the objective's position
            // in the array given to initialize_achievement_objectives.
            for(int i = 0; i < m_achievement_objectives.Length; ++i) {
                if(objective == m_achievement_objectives[i]) {
                    Combat_Path.GS().on_achievement_objective_satisfied(i);
                    break;
                }
            }
        }

        public void shut_down() {
            N_game.Event_System.GS().unregister_listener(m_hard_objective);
            N_game.Event_System.GS().unregister_listener(m_bonus_objective);
            N_game.Event_System.GS().unregister_listener(m_main_objective);

            foreach(Objective_Instance objective in m_achievement_objectives) {
                N_game.Event_System.GS().unregister_listener(objective);
            }
        }

        #endregion

        public bool is_main_objective_satisfied     () { return m_main_objective.is_satisfied(); }
        public bool was_main_objective_previously_satisfied() { return m_was_main_objective_satisfied; }
        /// <summary>
        /// True only if the objective is satisfied now and was not recorded as complete when the
        /// path started. An objective completed before and satisfied again gives false.
        /// </summary>
        public bool is_main_objective_newly_satisfied() { return !m_was_main_objective_satisfied && m_main_objective.is_satisfied(); }
        public bool is_main_objective_locked        () { return false; }

        public bool is_bonus_objective_satisfied    () { return m_bonus_objective.is_satisfied(); }
        public bool was_bonus_objective_previously_satisfied() { return m_was_bonus_objective_satisfied; }
        public bool is_bonus_objective_newly_satisfied() { return !m_was_bonus_objective_satisfied && m_bonus_objective.is_satisfied(); }
        public bool is_bonus_objective_locked       () { return false; }

        public bool is_hard_objective_satisfied     () { return m_hard_objective.is_satisfied(); }
        public bool was_hard_objective_previously_satisfied() { return m_was_hard_objective_satisfied; }
        public bool is_hard_objective_newly_satisfied() { return !m_was_hard_objective_satisfied && m_hard_objective.is_satisfied(); }
        public bool is_hard_objective_locked        () { return m_is_hard_objective_locked; }

        public void unlock_hard_objective           () { m_is_hard_objective_locked = false; }

        public string get_main_objective_description() { return m_main_objective.get_description(); }
        public string get_bonus_objective_description() { return m_bonus_objective.get_description(); }
        public string get_hard_objective_description() { return m_hard_objective.get_description(); }

        #region serialization

        /// <summary>
        /// The order is fixed as main, bonus, hard at indices 0, 1 and 2. Achievement objectives
        /// are not included.
        /// </summary>
        public List<Objective_Instance_Buffer> get_objective_instance_buffers() {

            List<Objective_Instance_Buffer> result = new List<Objective_Instance_Buffer>();

            result.Add(m_main_objective.get_buffer());
            result.Add(m_bonus_objective.get_buffer());
            result.Add(m_hard_objective.get_buffer());

            return result;
        }

        public void set_objective_instance_buffers(List<Objective_Instance_Buffer> buffers) {

            m_main_objective.set_buffer(buffers[0]);
            m_bonus_objective.set_buffer(buffers[1]);
            m_hard_objective.set_buffer(buffers[2]);
        }

        /// <summary>
        /// Restores only bonus and hard and leaves the main objective's current state. It still
        /// reads indices 1 and 2, so the list needs at least three entries.
        /// </summary>
        public void set_non_basic_objective_instance_buffers(List<Objective_Instance_Buffer> buffers) {

            m_bonus_objective.set_buffer(buffers[1]);
            m_hard_objective.set_buffer(buffers[2]);
        }

        #endregion

        #endregion
    }
}
