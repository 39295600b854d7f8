using UnityEngine;

namespace N_combat_path
{
    public class Transform_Actor_Buff : Buff
    {
        [SerializeField] private Actor_Model m_new_model;

        private Actor_Model m_previous_model;
        private Actor_Model m_model_instance;

        /// <summary>
        /// Hides the buff actor's current model and replaces it with a new
        /// instance of the configured model until the buff is removed
        /// </summary>
        protected override void apply_IMPL()
        {
            m_previous_model = m_buff_actor.get_model();
            m_previous_model.set_visible(false);

            m_model_instance = GameObject.Instantiate(m_new_model, Vector2.zero, Quaternion.identity) as Actor_Model;
            m_model_instance.initialize();
            m_model_instance.set_position(m_previous_model.get_position());

            m_buff_actor.set_model(m_model_instance);

            // update ui for this actor since the ui for this actor was bound to the old model
            Combat_Path_UI.GS().set_actor_ui_dirty(m_buff_actor);
        }
        
        protected override void remove_IMPL ()
        {
            // transfer position to previous model
            m_previous_model.set_position(m_model_instance.get_position());

            // set previous model to be visible only if this actor has not been killed
            // (this is to account for buffs applied across two turns, killed on the first, but removed on the second)
            if (!m_buff_actor.is_killed()) {
                m_previous_model.set_visible(true);
                m_previous_model.queue_animation(Actor_Model.E_Animation_Type.EAT_idle);
            }

            m_buff_actor.set_model(m_previous_model);

            // update ui for this actor since the ui for this actor was bound to the old model
            Combat_Path_UI.GS().set_actor_ui_dirty(m_buff_actor);

            // destroy temporary model
            m_model_instance.set_visible(false);
            Destroy(m_model_instance.gameObject);
            m_model_instance = null;
        }
    }
}
