/*
 * Fills a fixed pool of serialized ability buttons from the selected actor. set_actor and
 * set_dirty only mark the pool stale, and the next Update rebuilds it in one pass. Each visible
 * ability goes into the next free button, which is enabled only if the actor's resources can pay
 * its costs. Unused buttons are then hidden. set_selected_ability works at once rather than
 * waiting for Update, highlighting any button whose stored info is the same object.
 */
namespace N_combat_path
{
    using UnityEngine;

    public class UI_Ability_Picker : MonoBehaviour 
    {
        [SerializeField]
        private UI_Ability_Button[] m_ability_buttons;

        private Actor m_selected_actor;
        private bool m_dirty;

        public void set_dirty()
        {
            m_dirty = true;
        }

        public void set_actor(Actor actor)
        {
            // Only a different actor marks the pool stale; setting the same actor again keeps any
            // earlier dirty flag because of the OR.
            m_dirty |= actor != m_selected_actor;
            m_selected_actor = actor;
        }

        public void set_selected_ability(Ability_Info ability_info)
        {
            Ability_Info current_info = null;
            for ( int i = 0; i < m_ability_buttons.Length; ++i)
            {
                current_info = m_ability_buttons[i].get_ability_info();
                // Null info never counts as a match, so passing null deselects every button,
                // including empty ones.
                if ( current_info != null && ( current_info == ability_info ) )
                {
                    m_ability_buttons[i].set_is_selected(true);
                }
                else
                {
                    m_ability_buttons[i].set_is_selected(false);
                }
            }
        }

        void Update() 
        {
            if ( m_dirty )
            {
                uint abilities = 0;
                if ( m_selected_actor != null )
                {
                    Combat_Resource_Package resource_package = m_selected_actor.get_combat_resource_package();
                    // The local ability is appended after the actor's ability list, so it takes
                    // the last filled slot; a null local ability is skipped by the check below.
                    foreach( Ability_Info ai in new System.Collections.Generic.List<Ability_Info>( m_selected_actor.get_abilities() ) { m_selected_actor.get_local_ability() } )
                    {
                        if ( ai != null && ai.get_is_visible_in_ability_picker() )
                        {
                            // With 4 buttons and 6 visible abilities, the last 2 are logged and
                            // left out.
                            if ( abilities >= m_ability_buttons.Length )
                            {
                                Debug.Log("Too many abilities! Dropping " + ai.get_id());
                            }
                            else
                            {
                                m_ability_buttons[abilities].set_sprite(ai.get_sprite(m_selected_actor));
                                m_ability_buttons[abilities].set_ability(ai, m_selected_actor, resource_package);
                                // An ability that has no wrapper for this actor has no costs to
                                // check, so its button stays enabled.
                                m_ability_buttons[abilities].set_is_enabled(ai.get_ability(m_selected_actor) == null || resource_package.can_pay_resources(ai.get_ability(m_selected_actor).get_costs()));    
                                m_ability_buttons[abilities].gameObject.SetActive(true);

                                abilities++;
                            }   
                        }
                    }
                }

                // Continues from the first unfilled index; with no actor this hides every button.
                for ( ; abilities < m_ability_buttons.Length; ++abilities )
                {
                    m_ability_buttons[abilities].gameObject.SetActive(false);
                }

                m_dirty = false;
            }
        }
    }
}
