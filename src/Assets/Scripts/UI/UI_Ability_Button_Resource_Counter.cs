/*
 * Drives the small counter on an ability button. initialize asks the ability info which display
 * mode applies for the owner, finds the ability's non-default cost resource, and looks up the
 * actor's resource of the same name. From those two it sets the label text, the cooldown fill and
 * whether the counter is shown. set_cooldown_fill_image has to run before initialize, because
 * initialize turns the fill image off before anything else.
 */
namespace N_combat_path
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UI_Ability_Button_Resource_Counter : MonoBehaviour 
    {
        [SerializeField]
        private Text m_text;

        /// <summary>
        /// Not serialized; it is set only through set_cooldown_fill_image and is used only by the
        /// cooldown mode.
        /// </summary>
        private Image m_cooldown_fill_image;

        public void set_cooldown_fill_image(Image image)
        {
            m_cooldown_fill_image = image;
        }

        public void initialize( Ability_Info info, Actor owner, Combat_Resource_Package actor_resources )
        {
            // Hidden up front so that only the cooldown branch, when it finds both resources,
            // shows the fill again.
            m_cooldown_fill_image.enabled = false;
            Resource_Display_Type display = info.get_resource_display_type(owner);
            if ( display == Resource_Display_Type.ERDT_None )
            {
                this.gameObject.SetActive(false); 
            }
            else if ( display == Resource_Display_Type.ERDT_Simple_Consume )
            {
                this.gameObject.SetActive(true);

                Combat_Resource ability_resource = Combat_Resource.find_non_default_resource(info, owner, info.get_ability(owner).get_costs());
                if ( ability_resource != null )
                {
                    Combat_Resource actor_resource = actor_resources.get_resource(ability_resource.m_name);
                    if ( actor_resource != null )
                    {
                        // Shows how much of the resource the actor holds, so 4 gives "x4"; a
                        // missing actor resource shows "x0".
                        m_text.text = "x" + actor_resource.m_amount;
                    }
                    else
                    {
                        m_text.text = "x0";
                    }  
                }
            }
            else if ( display == Resource_Display_Type.ERDT_Cooldown )
            {
                int turns_remaining = 0;

                Combat_Resource ability_resource = Combat_Resource.find_non_default_resource(info, owner, info.get_ability(owner).get_costs());
                if ( ability_resource != null )
                {
                    Combat_Resource actor_resource = actor_resources.get_resource(ability_resource.m_name); ;
                    if ( actor_resource != null )
                    {
                    // The ability's amount acts as the cooldown length and the actor's amount as
                    // progress, so 3 and 1 give 2 turns left; the cast drops any fraction.
                    turns_remaining = (int) ( ability_resource.m_amount - actor_resource.m_amount );
                    m_text.text = turns_remaining.ToString();  

                    if ( m_cooldown_fill_image != null )
                    {
                        // The same numbers give 1 - 1/3, so about 0.67 of the image is filled, and
                        // the fill shrinks as the actor's amount rises.
                        m_cooldown_fill_image.fillAmount = 1.00f - (actor_resource.m_amount / ability_resource.m_amount);
                        m_cooldown_fill_image.enabled = true;
                    }
                    }
                }
              

                // Visible only while turns remain; if either resource is missing, turns_remaining
                // stays 0 and the counter hides.
                this.gameObject.SetActive(turns_remaining > 0);
            }
            else if ( display == Resource_Display_Type.ERDT_Rechargeable_Consume )
            {
                this.gameObject.SetActive(true);

                Combat_Resource ability_resource = Combat_Resource.find_non_default_resource(info, owner, info.get_ability(owner).get_costs());
                if ( ability_resource != null )
                {
                    Combat_Resource actor_resource = actor_resources.get_resource(ability_resource.m_name);
                    // Shows the ability's amount only while the actor holds less than that, so 2
                    // of 3 shows "3"; a full or missing actor resource hides the counter.
                    if ( actor_resource != null && ability_resource.m_amount > actor_resource.m_amount )
                    {
                        m_text.text = string.Empty + ability_resource.m_amount;
                    }
                    else
                    {
                        this.gameObject.SetActive(false);
                    }   
                }
            }
            else if ( display == Resource_Display_Type.ERDT_Combo_Counter )
            {
                Combat_Resource ability_resource = Combat_Resource.find_non_default_resource(info, owner, info.get_ability(owner).get_costs());
                if ( ability_resource != null )
                {
                    Combat_Resource actor_resource = actor_resources.get_resource(ability_resource.m_name);
                    // Shown only with a positive amount; if the ability has no such cost resource,
                    // visibility is left unchanged here.
                    if ( actor_resource != null && actor_resource.m_amount > 0.00f )
                    {
                        this.gameObject.SetActive(true);
                        m_text.text = string.Empty + actor_resource.m_amount;
                    }
                    else
                    {
                        this.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
