/*
 * Keeps a bar of actor portraits, one per actor in the list given to initialize, and slides each
 * portrait out when it has an owner and in when it is empty. Portraits are nested: each new one is
 * parented under the previous one, and each portrait's slide panel depends on the next one's. The
 * head portrait's panel is a dependency of the enclosing slide panel. get_slot_index reverses slot
 * order, so the first actor lands on the last, most deeply nested portrait. Changes only set a
 * dirty flag, and Update applies the slides once per frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{
    public class UI_Character_Bar : MonoBehaviour
    {
        public enum E_Corner
        {
            EC_Top_Left = 0,
            EC_Top_Right,
            EC_Bottom_Left,
            EC_Bottom_Right
        }

        /// <summary>
        /// With Sequence, highlight_actor lights an actor and every later one in turn order; with
        /// Individual, it lights only that actor.
        /// </summary>
        public enum E_Highlight_Behavior
        {
            EHB_INVALID = -1,

            EHB_Highlight_Sequence = 0,
            EHB_Highlight_Individual,

            EHB_COUNT
        }


        //------------------------------------------------------------
        [SerializeField]
        private E_Corner m_corner;

        [SerializeField]
        private bool m_is_interactive;

        [SerializeField]
        private E_Highlight_Behavior m_highlight_behavior;

        [SerializeField]
        private Transform m_character_root;

        // Note that the portraits should be put into reverse order
        // relative to their actual turn order. This is to ensure they
        // render properly.
        [SerializeField]
        private UI_Character_Bar_Portrait m_portrait_prefab;

        // -----------------------------------------------------------
        private bool m_dirty;
        /// <summary>
        /// The nearest UI_Slide_Panel at or above this bar, found in Awake. When it is null,
        /// initialize skips the head-dependency swap.
        /// </summary>
        private UI_Slide_Panel m_parent_slide_panel;
        private List<UI_Character_Bar_Portrait> m_portrait_list;

        // -----------------------------------------------------------
        void Awake()
        {
            m_portrait_list = new List<UI_Character_Bar_Portrait>();
            m_parent_slide_panel = this.gameObject.GetComponentInParent<UI_Slide_Panel>();
        }

        // -----------------------------------------------------------
        public void initialize(List<Actor> actors)
        {
            // Remembered so that the parent slide panel's dependency can be moved if the head
            // portrait changes.
            UI_Character_Bar_Portrait formerHeadPortrait = (m_portrait_list.Count > 0) ? m_portrait_list[0] : null;

            // Add portrait objects to the list while it's too short
            while(actors.Count > m_portrait_list.Count)
            {
                var new_portrait = GameObject.Instantiate(m_portrait_prefab);

                new_portrait.gameObject.name = "portrait" + m_portrait_list.Count;

                // The first portrait sits under m_character_root, and each later one is nested
                // under the current last portrait. That portrait's slide panel gains a slide-in
                // dependency on the new one, forming a chain down the list.
                Transform new_parent = m_character_root;
                if(m_portrait_list.Count > 0)
                {
                    new_parent = m_portrait_list[m_portrait_list.Count - 1].transform;
                    m_portrait_list[m_portrait_list.Count - 1].get_slide_panel().add_slide_in_dependency(new_portrait.get_slide_panel());
                }

                new_portrait.transform.SetParent(new_parent, false);
                // Placed as the first child, so it is drawn before its parent's other children.
                new_portrait.transform.SetSiblingIndex(0);

                m_portrait_list.Add(new_portrait);
            }

            // Remove portrait objects from the list while it's too long
            while (actors.Count < m_portrait_list.Count)
            {
                // The list shrinks from the tail. The removed portrait is unlinked from its
                // predecessor's dependencies before DestroyImmediate deletes its object at once.
                var remove_me = m_portrait_list[m_portrait_list.Count - 1];
                m_portrait_list.RemoveAt(m_portrait_list.Count - 1);
                if (m_portrait_list.Count > 0)
                {
                    m_portrait_list[m_portrait_list.Count - 1].get_slide_panel().remove_slide_in_dependency(remove_me.get_slide_panel());
                }
                GameObject.DestroyImmediate(remove_me.gameObject);
            }

            // Initialize portraits with the correct corresponding actors.
            foreach (var actor in actors)
            {
                // add_actor fills only portraits whose owner is null, so a portrait still holding
                // an actor from an earlier call keeps it. Example on an empty bar with actors A,
                // B, C: the list becomes p0, p1, p2, and A goes to p2, B to p1 and C to p0.
                this.add_actor(actor);
            }

            // When the head portrait changes we need to swap slide dependencies
            UI_Character_Bar_Portrait newHeadPortrait = (m_portrait_list.Count > 0) ? m_portrait_list[0] : null;
            // The head is list entry 0. Only it is linked to the parent slide panel, so the link
            // moves whenever the head changes or the list empties.
            if(m_parent_slide_panel != null && formerHeadPortrait != newHeadPortrait)
            {
                if(formerHeadPortrait != null)
                {
                    m_parent_slide_panel.remove_slide_in_dependency(formerHeadPortrait.get_slide_panel());
                }

                if(newHeadPortrait != null)
                {
                    m_parent_slide_panel.add_slide_in_dependency(newHeadPortrait.get_slide_panel());
                }
            }

            // We need to mark this dirty so the bar slides properly
            m_dirty = true;
        }

        // -----------------------------------------------------------    
        public int get_character_count()
        {
            // Counts owned portraits rather than the list length, since emptied portraits stay in
            // the list after remove_actor or reset.
            int result = 0;
            foreach (var portrait in m_portrait_list)
            {
                if (portrait.get_owner() != null) { result++; }
            }
            return result;
        }

        // -----------------------------------------------------------
        public void highlight_actor(Actor actor, bool value)
        {
            // Turning a highlight on touches only owned portraits from the actor onward, while
            // turning it off clears every portrait from there to the end. An actor not in the bar
            // changes nothing.
            if (m_highlight_behavior == E_Highlight_Behavior.EHB_Highlight_Sequence)
            {
                do_for_each_portrait_starting_at_actor(actor, (portrait) =>
                {
                    if(value == false || portrait.get_owner() != null)
                    {
                        portrait.set_highlight_active(value);
                    }
                });
            }
            else if (m_highlight_behavior == E_Highlight_Behavior.EHB_Highlight_Individual)
            {
                // Stops at the first portrait, in turn order, owned by the actor.
                for (int i = 0; i < m_portrait_list.Count; ++i)
                {
                    int j = get_slot_index(i);
                    if (m_portrait_list[j].get_owner() == actor)
                    {
                        var portrait = m_portrait_list[j];
                        if (value == false || portrait.get_owner() != null)
                        {
                            portrait.set_highlight_active(value);
                        }
                        break;
                    }
                }
            }
        }

        // -----------------------------------------------------------
        public void add_actor(Actor actor, Ability_Info action = null, Actor target = null)
        {
            // Scans in turn order, which starts from the last list entry, and gives the actor to
            // the first empty portrait. If no portrait is empty, the actor is not shown, but the
            // bar is still marked dirty.
            for (int i = 0; i < m_portrait_list.Count; ++i)
            {
                int j = get_slot_index(i);
                if (m_portrait_list[j].get_owner() == null)
                {
                    m_portrait_list[j].initialize(actor, m_is_interactive);
                    break;
                }
            }

            m_dirty = true;
        }

        // -----------------------------------------------------------
        public void remove_actor(Actor actor)
        {
            // There is no break, so every portrait owned by this actor is cleared; the emptied
            // portraits stay in the list and slide in on the next Update.
            for (int i = 0; i < m_portrait_list.Count; ++i)
            {
                if (m_portrait_list[i].get_owner() == actor)
                {
                    m_portrait_list[i].set_owner(null);
                    m_dirty = true;
                }
            }
        }

        // -----------------------------------------------------------
        public List<Actor> remove_actors_starting_with(Actor actor)
        {
            // Collects owners from the actor's slot to the end of the turn order, then clears
            // them. The returned list is in turn order and includes the starting actor.
            List<Actor> actors_to_remove = new List<Actor>();
            
            this.do_for_each_portrait_starting_at_actor(actor, (UI_Character_Bar_Portrait portrait) => 
                {
                    if (portrait.get_owner() != null)
                    {
                        actors_to_remove.Add(portrait.get_owner());
                    }
                }
            );

            foreach (Actor remove in actors_to_remove)
            {
                this.remove_actor(remove);
            }

            return actors_to_remove;
        }

        // -----------------------------------------------------------
        public void reset()
        {
            // Empties every portrait without destroying any, so later add_actor calls reuse them.
            foreach (var portrait in m_portrait_list)
            {
                portrait.set_owner(null);
            }

            m_dirty = true;
        }

        // -----------------------------------------------------------
        void Update()
        {
            // All owner changes since the last frame are applied here in one pass: owned portraits
            // slide out and empty ones slide in.
            if(m_dirty)
            {
                foreach (var portrait in m_portrait_list)
                {
                    if( portrait.get_owner() != null)
                    {
                        portrait.get_slide_panel().slide_out();
                    }
                    else
                    {
                        portrait.get_slide_panel().slide_in();
                    }
                }
                m_dirty = false;
            }
        }

        // -------------------------------------------------------------
        // this is meant to keep the ui elements looking like portraits
        // and be authored back the way they are, while have the actual
        // order of these elements be reveresed in the hierarchy.
        // necessary to sort the final portrait to the bottom 
        private int get_slot_index(int index)
        {
            // Maps a turn-order position to a list index. With four portraits, position 0 is index
            // 3 and position 3 is index 0.
            return  m_portrait_list.Count - index - 1;
        }

        // -------------------------------------------------------------
        private void do_for_each_portrait_starting_at_actor(Actor actor, System.Action<UI_Character_Bar_Portrait> portrait_action)
        {
            // Walks in turn order and runs the action on the first portrait owned by the actor and
            // on every portrait after it, owned or not. A null actor starts the walk at the first
            // empty portrait.
            bool ready = false;
            for (int i = 0; i < m_portrait_list.Count; ++i)
            {
                int j = get_slot_index(i);
                if (m_portrait_list[j].get_owner() == actor)
                {
                    ready = true;
                }

                if (ready)
                {
                    portrait_action.Invoke(m_portrait_list[j]);
                }
            }
        }
    } // public class UI_Character_Bar : MonoBehaviour
} // namespace N_combat_path
