/*
 * Forces the buff actor's AI behavior to target an actor found by name for as long as the buff
 * lasts, and clears that override on removal. Actors without an AI are left untouched, and a name
 * that matches no actor leaves the override unset. override_target lets callers replace the forced
 * target directly.
 */
using UnityEngine;

namespace N_combat_path
{
    /// <summary>
    /// Set AI Target Buff Class
    /// </summary>
    public class Set_AI_Target_Buff : Buff 
    {
        [SerializeField] private string m_target_actor_name;

        protected override void apply_IMPL()
        {
            if (m_buff_actor.get_ai() != null) {
                Actor target_actor = Combat_Path.GS().find_actor_by_name(m_target_actor_name);
                if (target_actor != null) {
                    m_buff_actor.get_ai().get_behavior().set_target_actor_override(target_actor);
                }
            }
        }

        protected override void remove_IMPL ()
        {
            if (m_buff_actor.get_ai() != null) {
                // Passing null clears the override rather than restoring an earlier one.
                m_buff_actor.get_ai().get_behavior().set_target_actor_override(null);
            }
        }

        public void override_target(Actor target_override)
        {
            if (m_buff_actor.get_ai() != null) {
                m_buff_actor.get_ai().get_behavior().set_target_actor_override(target_override);
            }
        }
    }
}
