/*
 * Lets animation events start or stop groups of particle systems by index: each m_particle_systems
 * entry is one inspector-set array, and emit or stop_emit switches emission and playback for every
 * system in it.
 */
using System;
using UnityEngine;

public class Particle_Emission_Anim_Event : MonoBehaviour
{
    [Serializable]
    public class Particle_System_List
    {
        [SerializeField]
        public ParticleSystem[] particle_systems;
    }
    [SerializeField]
    private Particle_System_List[] m_particle_systems;

    public void emit(int index)
    {
        if (m_particle_systems != null)
        {
            // index must be within m_particle_systems, and the chosen inner array must be set; the
            // null check covers only the outer array.
            foreach (ParticleSystem particle_system in m_particle_systems[index].particle_systems)
            {
                ParticleSystem.EmissionModule emission = particle_system.emission;
                emission.enabled = true;
                particle_system.Play();
            }
        }
    }

    public void stop_emit(int index)
    {
        if (m_particle_systems != null)
        {
            foreach (ParticleSystem particle_system in m_particle_systems[index].particle_systems)
            {
                ParticleSystem.EmissionModule emission = particle_system.emission;
                emission.enabled = false;
                particle_system.Stop();
            }
        }
    }
}
