using UnityEngine;

namespace N_combat_path
{
    // Some sort of oddity with animations forbid us from using enumerations as parameters on certain animation events.
    // Only way to see this from the generated C++ was to see that it was being auto-generated to use that enumeration type...
    // But we got no compiler errors of any sort! Which means we probably might as well do this!!!
    public class Particle_Controller_Event_Forwarder : MonoBehaviour
    {
        [SerializeField]
        private Actor m_target_actor = null;

        private void Update()
        {
            // Used to use start, but we needed the actor to be set somewhat out of the order; I don't like it though!
            if (m_target_actor == null)
            {
                m_target_actor = gameObject.GetComponentInParent<Actor>();
            }
        }

        public void on_animation_event(E_Particle_Type particle_type)
        {
            Particle_Controller.GS().spawn(particle_type, m_target_actor);
        }
    }
}
