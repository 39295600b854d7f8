/*
 * Holds one ability placed on a board position, together with the particle that marks it. init
 * fills the fields and spawns that particle. reset stops the particle and clears the fields so the
 * object can be reused.
 */
using UnityEngine;

namespace N_combat_path {
    public class Local_Ability {

//---------
// methods

        public void init(Game_Position position, Local_Ability_Info info, bool is_dynamic) {
            m_info = info;
            m_position = position;
            m_is_dynamic = is_dynamic;
            m_particle = Particle_Controller.GS().spawn (info.get_particle_type(), position);
        }

        /// <summary>
        /// Expects a prior init, since it calls stop on the particle. After reset, m_info is null,
        /// so get_ability_info cannot be called.
        /// </summary>
        public void reset() {
            m_info = null;
            m_position = Game_Position.INVALID;
            m_is_dynamic = false;
            m_particle.stop();
            m_particle = null;
        }

        public Local_Ability_Info   get_local_ability_info  ()  { return m_info; }
        public Ability_Info         get_ability_info        ()  { return m_info.get_ability_info(); }
        public Game_Position        get_position            ()  { return m_position; }
        public bool                 get_is_dynamic          ()  { return m_is_dynamic; }

//-----------
// data

        private Local_Ability_Info  m_info;
        private Game_Position       m_position;
        private Particle            m_particle;
        private bool                m_is_dynamic;
    }
}
