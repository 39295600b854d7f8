/*
 * Holds the designer-set data for one ability as a Unity asset: the effect wrapper that performs
 * it, the initial buffs listed for self, allies and enemies, an icon, a resource display mode, and
 * string ids for its title and description. Ai_Behavior reads the effect wrapper through
 * get_ability. Each getter that takes an owning actor is virtual, so a subclass can vary the value
 * per actor, while this base version ignores the owner and returns the serialized value.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Ability_Info : ScriptableObject
    {
        /// <summary>
        /// get_ability_title and get_ability_description return this id when their own string id is
        /// null or empty.
        /// </summary>
        [SerializeField] private string m_id = "ABILITY_ID_";

        [SerializeField]
        Effect_Control_Wrapper m_ability;

        [SerializeField]
        Buff[] m_initial_buffs_on_self;

        [SerializeField]
        Buff[] m_initial_buffs_on_allies;

        [SerializeField]
        Buff[] m_initial_buffs_on_enemies;

        [SerializeField]
        Sprite m_sprite;

        [SerializeField]
        Resource_Display_Type m_resource_display_type;

        [SerializeField] string m_title_string_id;
        [SerializeField] string m_description_string_id;

        /// <summary>
        /// Read through get_is_visible_in_ability_picker, which takes no owner and is not virtual,
        /// so this flag cannot vary per actor.
        /// </summary>
        [SerializeField]
        bool m_is_visible_in_ability_picker;

        public virtual Effect_Control_Wrapper get_ability(Actor owner)
        {
            return m_ability;
        }

        public string get_id()
        {
            return m_id;
        }

        public virtual Buff[] get_initial_buffs_on_self(Actor owner)
        {
            return m_initial_buffs_on_self;
        }

        public virtual Buff[] get_initial_buffs_on_allies(Actor owner)
        {
            return m_initial_buffs_on_allies;
        }

        public virtual Buff[] get_initial_buffs_on_enemies(Actor owner)
        {
            return m_initial_buffs_on_enemies;
        }

        public virtual Sprite get_sprite(Actor owner)
        {
            return m_sprite;
        }

        public virtual Resource_Display_Type get_resource_display_type(Actor owner)
        {
            return m_resource_display_type;
        }

        /// <summary>
        /// Looks the title up in the abilities string table when a string id is set; otherwise it
        /// returns the raw id from get_id.
        /// </summary>
        public virtual string get_ability_title(Actor owner)
        {
            if (false == string.IsNullOrEmpty(m_title_string_id))
            {
                return N_application.String_Table.look_up(
                    N_game.String_Table_Constants.get_table_id(N_game.E_String_Table.EST_Abilities),
                    m_title_string_id);
            }
            return get_id();
        }

        public virtual string get_ability_description(Actor owner)
        {
            if (false == string.IsNullOrEmpty(m_description_string_id))
            {
                return N_application.String_Table.look_up(
                    N_game.String_Table_Constants.get_table_id(N_game.E_String_Table.EST_Abilities),
                    m_description_string_id);
            }
            return get_id();
        }

        public bool get_is_visible_in_ability_picker()
        {
            return m_is_visible_in_ability_picker;
        }
    };
}
