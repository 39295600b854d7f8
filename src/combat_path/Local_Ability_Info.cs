/*
 * Asset pairing an Ability_Info with the particle type shown where it is placed. The particle type
 * defaults to EPT_Local_Ability_Indicator.
 */
using UnityEngine;

namespace N_combat_path {
    public class Local_Ability_Info : ScriptableObject {

        [SerializeField] Ability_Info m_ability;
        [SerializeField] E_Particle_Type m_particle_type = E_Particle_Type.EPT_Local_Ability_Indicator;

        public Ability_Info         get_ability_info        ()  { return m_ability; }
        public E_Particle_Type      get_particle_type       ()  { return m_particle_type; }
        
    }
}
