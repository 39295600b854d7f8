/*
 * Shows one floating number with a type label over a combat actor: damage, healing or resource
 * change. The label text and colour are built on the first Update after initialize and then left
 * alone. The callout counts its lifetime down in milliseconds, destroys itself when the time runs
 * out, and tells the UI_Damage_Stand that spawned it, so the stand's count of live callouts goes
 * down.
 */
using N_game;
using UnityEngine;
using UnityEngine.UI;
using N_combat_path;

namespace N_combat_path {
public class UI_Damage_Callout : MonoBehaviour {

    /// <summary>
    /// These are string ids looked up in the UI string table to get the type label, not the text
    /// that is shown.
    /// </summary>
    private const string C_BOUNCE_DAMAGE_ID		= "bounce";
    private const string C_COLLISION_DAMAGE_ID	= "collision";
    private const string C_FALL_DAMAGE_ID		= "fall";
    private const string C_BACKSTAB_CALLOUT     = "backstab_callout";

    private const string C_PHYSICAL_DAMAGE_ID	= "physical";
    private const string C_PIERCING_DAMAGE_ID	= "piercing";
    private const string C_MAGIC_DAMAGE_ID		= "magic";
    private const string C_ETHEREAL_DAMAGE_ID	= "ethereal";
    private const string C_HEALTH_ID            = "health";


    [SerializeField] Text m_value_label = null;
    [SerializeField] Text m_type_label = null;
    
    /// <summary>
    /// Lifetime in milliseconds. It is copied into m_time_remaining on each initialize.
    /// </summary>
    [SerializeField] int m_lifetime = 0;

    [SerializeField] Color m_damage_physical_color;
    [SerializeField] Color m_damage_piercing_color;
    [SerializeField] Color m_damage_magic_color;
    [SerializeField] Color m_damage_ethereal_color;
    [SerializeField] Color m_damage_fall_color;
    [SerializeField] Color m_damage_collision_color;
    [SerializeField] Color m_damage_bounce_color;
    [SerializeField] Color m_backstab_color;
    [SerializeField] Color m_healing_color;
    [SerializeField] Color m_resource_color;
    


    private UI_Damage_Stand m_parent_stand  = null;
    private int m_value                     = 0;
    private E_Callout_Type m_type;
    private E_Damage_Type m_damage_type;
    private string m_resource_name			= null;
    private int m_time_remaining            = 0;
    /// <summary>
    /// Set by initialize and cleared after the labels are built, so the string-table lookups run
    /// once per initialize instead of every frame.
    /// </summary>
    private bool m_dirty                    = false;

    public enum E_Callout_Type {
        ECT_INVALID = -1,
        ECT_Damage = 0,
        ECT_Damage_Fall,
        ECT_Damage_Collision,
        ECT_Damage_Bounce,
        ECT_Healing,
        ECT_Resource_Update,
        ECT_Backstab,

        ECT_COUNT
    }
    
    /// <summary>
    /// Only stores state. Nothing is drawn here, so this can be called right after Instantiate and
    /// before the object's first Update. resource_name is used only by ECT_Resource_Update, and
    /// damage_type only by ECT_Damage.
    /// </summary>
    public void initialize(UI_Damage_Stand parent, int value, E_Callout_Type type, E_Damage_Type damage_type = E_Damage_Type.None, string resource_name = "") {
        m_parent_stand = parent;
        m_value = value;
        m_type = type;
        m_damage_type = damage_type;
		m_resource_name = resource_name;
        m_time_remaining = m_lifetime;
        m_dirty = true;
    }

    private void Update(){
        if(m_dirty) {
            // Both labels are cleared first, so a type with no case below (ECT_INVALID, ECT_COUNT)
            // shows empty text and keeps the prefab's colours.
            m_value_label.text = string.Empty;
            m_type_label.text = string.Empty;
            string UI_STRING_TABLE = String_Table_Constants.get_table_id(E_String_Table.EST_UI);
            switch(m_type) {
            case E_Callout_Type.ECT_Damage:
                // Damage values get a "-" prefix added here, so callers pass the amount as a
                // positive number.
                m_value_label.text = "-" + m_value.ToString();
                switch(m_damage_type) {
                case E_Damage_Type.Physical:
                    m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, C_PHYSICAL_DAMAGE_ID);
                    m_value_label.color = m_damage_physical_color;
                    m_type_label.color = m_damage_physical_color;
                    break;
                case E_Damage_Type.Piercing:
                    m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, C_PIERCING_DAMAGE_ID);
                    m_value_label.color = m_damage_piercing_color;
                    m_type_label.color = m_damage_piercing_color;
                    break;
                case E_Damage_Type.Magic:
                    m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, C_MAGIC_DAMAGE_ID);
                    m_value_label.color = m_damage_magic_color;
                    m_type_label.color = m_damage_magic_color;
                    break;
                case E_Damage_Type.Ethereal:
                    m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, C_ETHEREAL_DAMAGE_ID);
                    m_value_label.color = m_damage_ethereal_color;
                    m_type_label.color = m_damage_ethereal_color;
                    break;
                // Any other damage type, including None, is shown with the physical label and
                // colour.
                default:
                    m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, C_PHYSICAL_DAMAGE_ID);
                    m_value_label.color = m_damage_physical_color;
                    m_type_label.color = m_damage_physical_color;
                    break;
                }
                break;
            case E_Callout_Type.ECT_Damage_Fall:
                m_value_label.text = "-" + m_value.ToString();
                m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, C_FALL_DAMAGE_ID);
                m_value_label.color = m_damage_fall_color;
                m_type_label.color = m_damage_fall_color;
                break;
            case E_Callout_Type.ECT_Damage_Collision:
                m_value_label.text = "-" + m_value.ToString();
                m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, C_COLLISION_DAMAGE_ID);
                m_value_label.color = m_damage_collision_color;
                m_type_label.color = m_damage_collision_color;
                break;
            case E_Callout_Type.ECT_Damage_Bounce:
                m_value_label.text = "-" + m_value.ToString();
                m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, C_BOUNCE_DAMAGE_ID);
                m_value_label.color = m_damage_bounce_color;
                m_type_label.color = m_damage_bounce_color;
                break;
            case E_Callout_Type.ECT_Healing:
                m_value_label.text = "+" + m_value.ToString();
                m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, C_HEALTH_ID);
                m_value_label.color = m_healing_color;
                m_type_label.color = m_healing_color;
                break;
            case E_Callout_Type.ECT_Resource_Update:
                // Only positive values get a "+". Zero shows "0", and a negative value already
                // carries its own "-" from ToString, so 5 shows "+5" and -3 shows "-3".
                m_value_label.text = (m_value > 0 ? "+" : (string.Empty)) + m_value.ToString();
                // The resource name is used directly as the string-table id.
                m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, m_resource_name);
                m_value_label.color = m_resource_color;
                m_type_label.color = m_resource_color;
                break;
            case E_Callout_Type.ECT_Backstab:
                m_value_label.text = "-" + m_value.ToString();
                m_type_label.text = N_application.String_Table.look_up(UI_STRING_TABLE, C_BACKSTAB_CALLOUT);
                // The number uses the physical colour, and only the type label uses the backstab
                // colour.
                m_value_label.color = m_damage_physical_color;
                m_type_label.color = m_backstab_color;
                break;
            }
            m_dirty = false;
        }

        // Frame time is truncated to whole milliseconds. At 60 fps that is 16 per frame, not
        // 16.67, so a 1500 ms lifetime lasts about 94 frames. If the lifetime is 0, the callout is
        // removed on the first frame whose delta is at least 1 ms.
        m_time_remaining -= (int)(1000.0f * Time.deltaTime);
        if(m_time_remaining < 0) {
            // Unity's Destroy takes effect at the end of the frame, so the notify call below still
            // runs and Update is not called again.
            Destroy(gameObject);
            m_parent_stand.notify_callout_complete();
        }
    }
}

}
