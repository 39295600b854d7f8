/*
 * Owns every applied buff instance and defers changes to its main list. apply_buff clones a
 * prefab, applies it at once and queues the entry in m_to_add. Removal destroys the instance at
 * once but only queues its entry in m_to_remove. resolve_buff_changes later moves queued entries
 * into or out of m_buffs and registers or unregisters each buff as an event listener, so loops
 * over m_buffs can remove buffs without changing the list they walk. Turn ends count durations
 * down, and death or removal events purge buffs on, or applied by, that actor.
 */
using N_application;
using N_game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace N_combat_path
{
    public class Buff_Controller : Event_Listener
    {
        /// <summary>
        /// Record for one applied buff; label is the string used both to register and to unregister
        /// the instance with the event system.
        /// </summary>
        public class Buff_Entry
        {
            public Buff instance;
            /// <summary>
            /// Remaining turns; the default of -1, or 0, is never counted down, so such a buff
            /// lasts until it is removed explicitly.
            /// </summary>
            public int  duration;
            public Actor source_actor;
            public Actor buff_actor;
            public string label;
        }

        [SerializeField]
        private Transform m_buff_root;

        private List<Buff_Entry> m_buffs;
        private List<Buff_Entry> m_to_add;
        private List<Buff_Entry> m_to_remove;
        private bool m_is_applying_buff;

        /// <summary>
        /// Static, so every controller shares it; only reset_buff_handles and override_buff_handle
        /// change it apart from normal allocation.
        /// </summary>
        private static uint m_buff_handle_counter;

        private void Awake()
        {
            m_buffs = new List<Buff_Entry>();
            m_to_add = new List<Buff_Entry>();
            m_to_remove = new List<Buff_Entry>();
        }

        public void reset()
        {
            remove_all_buffs();
        }

        /// <summary>
        /// Additions run before removals, so an entry queued and then removed within the same batch
        /// is registered, added, then unregistered and dropped, leaving nothing behind.
        /// </summary>
        public void resolve_buff_changes()
        {
            if (m_to_add.Count > 0)
            {
                foreach (Buff_Entry entry in m_to_add)
                {
                    Event_System.GS().register_listener(entry.instance, entry.label);
                    m_buffs.Add(entry);
                }
                m_to_add.Clear();
            }

            if (m_to_remove.Count > 0)
            {
                foreach (Buff_Entry entry in m_to_remove)
                {
                    Event_System.GS().unregister_listener(entry.instance, entry.label);
                    m_buffs.Remove(entry);
                }
                m_to_remove.Clear();
            }
        }

        /// <summary>
        /// Returns a copy of m_buffs without entries pending removal; entries still waiting in
        /// m_to_add are not included.
        /// </summary>
        public List<Buff_Entry> get_active_buff_entries()
        {
            List<Buff_Entry> entries = new List<Buff_Entry>(m_buffs);
            for (int i = 0; i < entries.Count; i++)
            {
                if (m_to_remove.Contains(entries[i]))
                {
                    entries.Remove(entries[i]);
                    // Step back so the element that shifted into this index is also checked.
                    --i;
                }
            }
            return entries;
        }

        /// <summary>
        /// Returns the new instance, or null when the target is neutral and the buff disallows
        /// that, or when a unique buff of this prefab is already on the actor.
        /// </summary>
        public Buff apply_buff(Buff buff, Actor source_actor, Actor actor, int duration = -1)
        {
            if (actor.get_team() == E_team.neutral && !buff.get_is_allowed_on_neutral_actors())
            {
                return null;
            }

            bool is_buff_already_applied = false;
            if (buff.get_is_unique())
            {

                // Entries pending removal are skipped, so a buff that is being removed does not
                // block its own reapplication.
                foreach (Buff_Entry entry in m_buffs)
                {
                    if (entry.instance.is_instance_of(buff) && actor == entry.buff_actor && !m_to_remove.Contains(entry))
                    {
                        is_buff_already_applied = true;
                        if (buff.get_reapply_extends_duration_of_unique_buff())
                        {
                            // Sets rather than adds: an entry with 1 turn left that is reapplied
                            // with duration 3 now has 3. Only entries already in m_buffs are
                            // updated; a match still in m_to_add keeps its duration.
                            entry.duration = duration;
                        }
                        break;
                    }
                }
                if (!is_buff_already_applied)
                {
                    foreach (Buff_Entry entry in m_to_add)
                    {
                        if (entry.instance.is_instance_of(buff) && actor == entry.buff_actor && !m_to_remove.Contains(entry))
                        {
                            is_buff_already_applied = true;
                            break;
                        }
                    }
                }
            }

            // Reached for any non-unique buff, or for a unique one with no live match on this
            // actor.
            if (!is_buff_already_applied || !buff.get_is_unique())
            {
                // The instance is parented under m_buff_root and remembers its prefab, so later
                // uniqueness checks and removals by prefab can find it.
                Buff new_buff_instance = UnityEngine.Object.Instantiate(buff, Vector2.zero, Quaternion.identity) as Buff;
                new_buff_instance.transform.parent = m_buff_root;
                new_buff_instance.set_buff_prefab(buff);

                Buff_Entry new_entry = new Buff_Entry();
                new_entry.instance = new_buff_instance;
                new_entry.duration = duration;
                new_entry.source_actor = source_actor;
                new_entry.buff_actor = actor;
                // The GameObject's string form becomes the listener label that is used again when
                // unregistering.
                new_entry.label = new_buff_instance.gameObject.ToString();

                m_is_applying_buff = true;
                // apply runs immediately, so effects hooked in apply_IMPL start now, but the buff
                // only receives events after resolve_buff_changes registers it. The handle is
                // assigned afterwards, so buffs applied from inside apply_IMPL, as Combo_Buff
                // does, get lower handles than their parent.
                new_buff_instance.apply(source_actor, actor);
                new_buff_instance.set_unique_handle(get_next_unique_buff_handle());
                m_is_applying_buff = false;

                m_to_add.Add(new_entry);

                return new_buff_instance;
            }

            return null;
        }

        /// <summary>
        /// Removes at most one matching entry from m_buffs and at most one from m_to_add, so one
        /// call can remove up to two instances of the prefab on that actor.
        /// </summary>
        public void remove_buff(Buff buff_prefab, Actor buff_actor)
        {
            foreach (Buff_Entry entry in m_buffs)
            {
                if (entry.instance.is_instance_of(buff_prefab) && entry.buff_actor == buff_actor)
                {
                    remove_buff_entry(entry);
                    break;
                }
            }

            foreach (Buff_Entry entry in m_to_add)
            {
                if (entry.instance.is_instance_of(buff_prefab) && entry.buff_actor == buff_actor)
                {
                    remove_buff_entry(entry);
                    break;
                }
            }
        }

        public void remove_buff(Buff instance)
        {
            foreach (Buff_Entry entry in m_buffs)
            {
                if (entry.instance == instance)
                {
                    remove_buff_entry(entry);
                    break;
                }
            }

            foreach (Buff_Entry entry in m_to_add)
            {
                if (entry.instance == instance)
                {
                    remove_buff_entry(entry);
                    break;
                }
            }
        }

        /// <summary>
        /// An entry that reaches 0 is destroyed and queued for removal; this does not disturb the
        /// loop because m_buffs is only changed in resolve_buff_changes. Example: duration 2
        /// expires on the second call. Entries still in m_to_add are not counted down.
        /// </summary>
        public void on_end_turn()
        {
            foreach (Buff_Entry entry in m_buffs)
            {
                if (entry.duration > 0)
                {
                    entry.duration--;
                    if (entry.duration == 0)
                    {
                        remove_buff_entry(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Every buff's begin-turn timeline is placed at time 0, so all of them start together.
        /// </summary>
        public Timeline get_begin_turn_effect_timeline(ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependency_list)
        {
            Timeline ret = new Timeline();
            foreach (Buff_Entry entry in m_buffs)
            {
                if (entry.instance.has_begin_turn_effect_timeline())
                {
                    ret.add_timeline(0, entry.instance.get_begin_turn_effect_timeline(ref position_sequence, ref dependency_list));
                }
            }
            return ret;
        }

        public Timeline get_end_of_turn_effect_timeline(ref Actor_Position_Sequence position_sequence, ref Timeline_Dependency_List dependency_list)
        {
            Timeline ret = new Timeline();

            // arrange entries based on unique buff type (removes duplicate audio effects)
            Dictionary<Buff, int> prefab_to_time_slot = new Dictionary<Buff, int>();
            // The first pass gives each distinct prefab that has an end-of-turn effect a slot, in
            // the order first seen.
            int time_slot_index = 0;
            foreach (Buff_Entry entry in m_buffs)
            {
                if (entry.instance.has_end_of_turn_effect_timeline() &&
                    !prefab_to_time_slot.ContainsKey(entry.instance.get_buff_prefab()))
                {
                    prefab_to_time_slot[entry.instance.get_buff_prefab()] = time_slot_index;
                    ++time_slot_index;
                }
            }

            foreach (Buff_Entry entry in m_buffs)
            {
                if (entry.instance.has_end_of_turn_effect_timeline())
                {
                    // Instances of the same prefab share a start time. Example: buffs A, B, A get
                    // slots 0, 1 and 0, so they start at 0, 2000 and 0.
                    int start_time = prefab_to_time_slot[entry.instance.get_buff_prefab()] * 2000;
                    ret.add_timeline(start_time, entry.instance.get_end_of_turn_effect_timeline(ref position_sequence, ref dependency_list));
                    Actor buff_actor = entry.instance.get_buff_actor();

                    // Add a camera tracking clip to the actor who is being affected by the buff.
                    if (buff_actor != null)
                    {
                        // The clip length of 2000 matches the spacing between slots.
                        ret.add_clip(start_time, new Camera_Tracking_Clip(buff_actor, 2000));
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Searches m_buffs only: buffs waiting in m_to_add are not seen, while entries queued for
        /// removal still count until resolve_buff_changes runs.
        /// </summary>
        public bool actor_has_buff_category(Actor actor, Buff.E_Buff_Category category)
        {
            foreach (Buff_Entry entry in m_buffs)
            {
                if (entry.buff_actor == actor && entry.instance.contains_buff_category(category))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Concatenates the categories of every buff on the actor, so a category carried by two
        /// buffs appears twice.
        /// </summary>
        public List<Buff.E_Buff_Category> get_applied_buff_categories_for_actor(Actor actor)
        {
            List<Buff.E_Buff_Category> ret = new List<Buff.E_Buff_Category>();
            foreach (Buff_Entry entry in m_buffs)
            {
                if (entry.buff_actor == actor)
                {
                    ret.AddRange(entry.instance.get_buff_categories());
                }
            }
            return ret;
        }

        /// <summary>
        /// Keeps the shared counter above any handle set this way, so later handles cannot repeat
        /// it. Example: with counter 3, new_handle 7 raises the counter to 8, while new_handle 2
        /// leaves it at 3.
        /// </summary>
        public void override_buff_handle(Buff instance, uint new_handle)
        {
            instance.set_unique_handle(new_handle);
            if (new_handle >= m_buff_handle_counter)
            {
                m_buff_handle_counter = new_handle + 1;
            }
        }

        public void reset_buff_handles()
        {
            m_buff_handle_counter = 0;
        }

        /// <summary>
        /// Destroys every active and pending instance, then unregisters everything that ended up in
        /// m_to_remove, so no resolve_buff_changes call is needed afterwards.
        /// </summary>
        public void remove_all_buffs()
        {
            foreach (Buff_Entry entry in m_buffs)
            {
                remove_buff_entry(entry);
            }

            foreach (Buff_Entry entry in m_to_add)
            {
                remove_buff_entry(entry);
            }

            // Done only after both removal loops have finished; at this point the entries remain
            // only in m_to_remove.
            m_buffs.Clear();
            m_to_add.Clear();

            foreach (Buff_Entry entry in m_to_remove)
            {
                Event_System.GS().unregister_listener(entry.instance, entry.label);
            }
            m_to_remove.Clear();
        }

        /// <summary>
        /// Gives each instance, active or pending, the chance to re-link to other buffs through
        /// this controller.
        /// </summary>
        public void fix_up_buff_references()
        {
            foreach (Buff_Entry entry in m_buffs)
            {
                entry.instance.fix_up_buff_references(this);
            }
            foreach (Buff_Entry entry in m_to_add)
            {
                entry.instance.fix_up_buff_references(this);
            }
        }

        /// <summary>
        /// Linear search over active entries, then pending ones; returns null when no instance
        /// holds the handle.
        /// </summary>
        public Buff get_buff_for_handle(uint handle)
        {
            foreach (Buff_Entry entry in m_buffs)
            {
                if (handle == entry.instance.get_unique_handle())
                {
                    return entry.instance;
                }
            }

            foreach (Buff_Entry entry in m_to_add)
            {
                if (handle == entry.instance.get_unique_handle())
                {
                    return entry.instance;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the actor stored in the Buff instance rather than on entry.buff_actor.
        /// </summary>
        private void remove_buffs_for_actor(Actor actor)
        {
            foreach (Buff_Entry entry in m_buffs)
            {
                if (actor == entry.instance.get_buff_actor())
                {
                    remove_buff_entry(entry);
                }
            }

            foreach (Buff_Entry entry in m_to_add)
            {
                if (actor == entry.instance.get_buff_actor())
                {
                    remove_buff_entry(entry);
                }
            }
        }

        /// <summary>
        /// The guard makes removal idempotent: an entry already queued is not destroyed twice,
        /// which matters because death cleanup can match one entry both as target and as source.
        /// </summary>
        private void remove_buff_entry(Buff_Entry entry)
        {
            if (!m_to_remove.Contains(entry))
            {
                destroy_buff_instance(entry.instance);
                m_to_remove.Add(entry);
            }
        }

        private void destroy_buff_instance(Buff instance)
        {
            instance.remove();
            // remove runs first so remove_IMPL and the removal event still see a live object; the
            // GameObject is then destroyed immediately rather than at the end of the frame.
            DestroyImmediate(instance.gameObject);
        }

        /// <summary>
        /// Returns the current value and then advances it, so handles start at 0 after
        /// reset_buff_handles.
        /// </summary>
        private uint get_next_unique_buff_handle()
        {
            uint ret = m_buff_handle_counter;
            ++m_buff_handle_counter;
            return ret;
        }

        public override void notify_actor_died(ref event_actor_died e)
        {
            Actor control_actor = e.target;
            remove_buffs_associated_with_actor(control_actor);
        }

        public override void notify_actor_removed(ref event_actor_removed e)
        {
            remove_buffs_associated_with_actor(e.actor);
        }

        /// <summary>
        /// Removes buffs on the actor first, then buffs it applied to others that are flagged to
        /// end with their source; a buff matching both is destroyed only once because of the guard
        /// in remove_buff_entry.
        /// </summary>
        private void remove_buffs_associated_with_actor(Actor actor)
        {
            remove_buffs_for_actor(actor);
            foreach (Buff_Entry entry in m_buffs)
            {
                if (entry.source_actor == actor && entry.instance.get_should_be_removed_on_source_actor_death())
                {
                    remove_buff_entry(entry);
                }
            }

            foreach (Buff_Entry entry in m_to_add)
            {
                if (entry.source_actor == actor && entry.instance.get_should_be_removed_on_source_actor_death())
                {
                    remove_buff_entry(entry);
                }
            }
        }
    }
}
