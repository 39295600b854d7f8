/*
 * Base component for a status effect on one actor. Buff_Controller clones it from a prefab,
 * records that prefab and a numeric handle, then calls apply, which stores the source and target
 * actors, runs the subclass hook apply_IMPL, announces the buff through the event system and
 * spawns its particles. remove undoes this: it stops the lifetime particle, then runs remove_IMPL
 * and sends the removal event. Subclasses override the virtual hooks for turn timelines, save data
 * and apply/remove, whose base versions do nothing or report no effect. The controller reads the
 * serialized flags to handle uniqueness, neutral targets and cleanup when the source actor dies.
 */
using N_application;
using N_game;
using UnityEngine;

namespace N_combat_path
{
    public class Buff : Event_Listener
    {
        /// <summary>
        /// Tags for what a buff does, checked through contains_buff_category; one buff may carry
        /// several.
        /// </summary>
        public enum E_Buff_Category
        {
            EBC_NONE = -1,
            EBC_Rooted,            // [Status]  Prevents movement.
            EBC_Stunned,           // [Status]  Skips unit's turn. Also prevents movement.
            EBC_Controlled,
            EBC_Attack_Up,         // [Buff]    Positive buffs.
            EBC_Attack_Down,       // [Debuff]  Negative buffs.
            EBC_Defense_Up,
            EBC_Defense_Down,
            EBC_Immoveable,        // Prevents moving without ability.

            EBC_COUNT
        }
       
        /// <summary>
        /// When set, the controller will not add a second instance of the same prefab to the same
        /// actor.
        /// </summary>
        [SerializeField]
        private bool m_is_unique;
        /// <summary>
        /// Matters only for unique buffs: a reapply then overwrites the existing entry's remaining
        /// duration with the new one instead of adding an instance.
        /// </summary>
        [SerializeField]
        private bool m_reapply_extends_duration_of_unique_buff;
        /// <summary>
        /// When set, the controller removes this buff as soon as the actor that applied it dies or
        /// is removed.
        /// </summary>
        [SerializeField]
        private bool m_should_be_removed_on_source_actor_death;
        [SerializeField]
        private bool m_is_allowed_on_neutral_actors;
        /// <summary>
        /// EPT_INVALID means no particle is spawned for that slot.
        /// </summary>
        [SerializeField]
        private E_Particle_Type m_on_apply_particle = E_Particle_Type.EPT_INVALID;
        [SerializeField]
        private E_Particle_Type m_lifetime_particle = E_Particle_Type.EPT_INVALID;

        [SerializeField]
        private E_Buff_Category[] m_buff_categories;

        /// <summary>
        /// apply sets both actors before apply_IMPL runs, so subclasses can rely on them inside
        /// their hooks.
        /// </summary>
        protected Actor m_source_actor;
        protected Actor m_buff_actor;

        /// <summary>
        /// The prefab this instance was cloned from; is_instance_of compares against it, and that
        /// is how the controller finds copies of one buff type.
        /// </summary>
        private Buff m_prefab;
        /// <summary>
        /// Numeric id assigned by the controller after apply; get_buff_for_handle uses it to find
        /// this instance again.
        /// </summary>
        private uint m_handle;

        private Particle m_lifetime_particle_instance;

        public bool get_is_unique()
        {
            return m_is_unique;
        }

        public bool get_reapply_extends_duration_of_unique_buff()
        {
            return m_reapply_extends_duration_of_unique_buff;
        }

        public bool get_should_be_removed_on_source_actor_death()
        {
            return m_should_be_removed_on_source_actor_death;
        }

        public bool get_is_allowed_on_neutral_actors()
        {
            return m_is_allowed_on_neutral_actors;
        }

        public Actor get_source_actor()
        {
            return m_source_actor;
        }

        public Actor get_buff_actor()
        {
            return m_buff_actor;
        }

        public void apply(Actor source_actor, Actor buff_actor)
        {
            // Stored first because subclass apply_IMPL overrides read these actors.
            m_source_actor = source_actor;
            m_buff_actor = buff_actor;
            apply_IMPL();
            event_buff_applied e = new event_buff_applied();
            e.buff = this;
            Event_System.GS().notify_buff_applied(ref e);

            // apply gfx
            if (m_on_apply_particle != E_Particle_Type.EPT_INVALID)
            {
                Particle_Controller.GS().spawn(m_on_apply_particle, m_buff_actor);
            }

            // store particle reference in case we need to interupt it
            if (m_lifetime_particle != E_Particle_Type.EPT_INVALID)
            {
                // Kept so that remove can stop it; the on-apply particle is not kept.
                m_lifetime_particle_instance = Particle_Controller.GS().spawn(m_lifetime_particle, m_buff_actor);
            }
        }

        public void remove()
        {
            // stop lifetime particle
            if (m_lifetime_particle_instance != null)
            {
                m_lifetime_particle_instance.stop();
            }

            remove_IMPL();
            event_buff_removed e = new event_buff_removed();
            e.buff = this;
            Event_System.GS().notify_buff_removed(ref e);
        }

        public virtual bool requires_special_save_data()
        {
            return false;
        }

        public virtual bool has_begin_turn_effect_timeline()
        {
            return false;
        }

        public virtual Timeline get_begin_turn_effect_timeline(
            ref Actor_Position_Sequence position_sequence,
            ref Timeline_Dependency_List dependency_list)
        {
            return null;
        }

        public virtual bool has_end_of_turn_effect_timeline()
        {
            return false;
        }

        public virtual Timeline get_end_of_turn_effect_timeline(
            ref Actor_Position_Sequence position_sequence,
            ref Timeline_Dependency_List dependency_list)
        {
            return null;
        }

        /// <summary>
        /// Allows buffs to store unique data.
        /// </summary>
        public virtual void store_state_data(ref Persistent_Storage.Generic_Data_Store data_store)
        {
        }

        /// <summary>
        /// Allows buffs to load unique data.
        /// </summary>
        public virtual void load_state_data(Persistent_Storage.Generic_Data_Store.Iterator data_iterator)
        {
        }

        /// <summary>
        /// Hook the controller calls on every active or pending buff so a buff can re-link to
        /// others through it; the base version does nothing.
        /// </summary>
        public virtual void fix_up_buff_references(Buff_Controller controller)
        {
        }

        public void set_buff_prefab(Buff prefab)
        {
            m_prefab = prefab;
        }

        public void set_unique_handle(uint handle)
        {
            m_handle = handle;
        }

        public uint get_unique_handle()
        {
            return m_handle;
        }

        public Buff get_buff_prefab()
        {
            return m_prefab;
        }

        public bool is_instance_of(Buff buff_prefab)
        {
            // Compares object references: true only for the exact prefab passed to
            // set_buff_prefab.
            if (buff_prefab == m_prefab)
            {
                return true;
            }
            return false;
        }

        public bool contains_buff_category(E_Buff_Category category)
        {
            // A buff with no categories configured matches none.
            if (m_buff_categories != null)
            {
                foreach (E_Buff_Category buff_category in m_buff_categories)
                {
                    if (buff_category == category)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public E_Buff_Category[] get_buff_categories()
        {
            return m_buff_categories;
        }

        virtual protected void apply_IMPL()
        {
        }

        virtual protected void remove_IMPL()
        {
        }


    }
}
