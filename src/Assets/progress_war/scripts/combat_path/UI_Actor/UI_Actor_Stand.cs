/*
 * Keeps an actor's floating UI (health bar, status panel, facing indicator and optional info
 * panel) attached to the actor's sprite, and shows or hides it. set_actor parents the UI to the
 * actor model and passes the actor to each widget. set_dirty and set_prioritized raise a flag that
 * Update consumes once: the panels are shown while the actor is prioritized or its health bar is
 * animating, and hidden otherwise. LateUpdate lifts the shown UI along the camera's up direction.
 * set_ui_mode turns it into a static panel with no repositioning; it must run before Start to skip
 * event registration.
 */
using UnityEngine;

namespace N_combat_path
{
    public class UI_Actor_Stand : N_game.Event_Listener
    {
        /// <summary>
        /// Start registers this object and its status panel under these channel names, and
        /// OnDestroy unregisters them under the same names, so each pair must stay identical.
        /// </summary>
        private const string ACTOR_UI_LISTENER = "actor_ui";
        private const string ACTOR_UI_STATUS_PANEL_LISTENER = "actor_ui_status_panel";

        // ----------------------------------------------------------------------------
        [SerializeField]
        private UI_Healthbar m_healthbar;

        [SerializeField]
        private GameObject m_health_panel;

        [SerializeField]
        private UI_Status_Panel m_status_panel;

        [SerializeField]
        private UI_Facing_Indicator m_facing_indicator;

        [SerializeField]
        private GameObject m_visuals_anchor;

        // ----------------------------------------------------------------------------
        [SerializeField]
        private UI_Info_Panel m_info_panel;

        // ----------------------------------------------------------------------------
        private Actor m_owner;
        /// <summary>
        /// The model this transform was last parented to; set_dirty compares it with the owner's
        /// current model to detect a model swap and reattach.
        /// </summary>
        private Actor_Model m_current_attached_model;
        private bool m_initialized;
        private bool m_is_prioritized;
        private bool m_should_destroy;
        /// <summary>
        /// Set by set_ui_mode. In this mode Start registers no listeners, attach_to_actor_model
        /// does nothing, LateUpdate never moves the transform and Update only forces the panels
        /// active.
        /// </summary>
        private bool m_is_ui_mode;

        private GameObject m_active_facing_bar;
        /// <summary>
        /// Raised by set_dirty or by a priority change. Update applies visibility once and then
        /// clears it, so visibility changes only after the flag is raised again.
        /// </summary>
        private bool m_dirty;
        /// <summary>
        /// The base for every attach, so repeated attaches never stack the shadow x offset.
        /// </summary>
        private Vector3 m_initial_local_offset;

        // Offset of this object relative to the Actor_Model
        private Vector3 m_model_local_offset;

        //---------------------------------------------------------------
        private void Awake()
        {
            // Read here, before attach_to_actor_model overwrites localPosition during reparenting.
            m_initial_local_offset = transform.localPosition;
        }

        //---------------------------------------------------------------
        private void Start()
        {
            // if this is part of the What If UI panel, then 
            // we don't want this logic to run.
            if (m_is_ui_mode == false)
            {
                N_game.Event_System.GS().register_listener(this, ACTOR_UI_LISTENER);
                N_game.Event_System.GS().register_listener(m_status_panel, ACTOR_UI_STATUS_PANEL_LISTENER);
            }
        }

        //--------------------------------------------------------------
        private void OnDestroy()
        {
            N_game.Event_System.GS().unregister_listener(m_status_panel, ACTOR_UI_STATUS_PANEL_LISTENER);
            N_game.Event_System.GS().unregister_listener(this, ACTOR_UI_LISTENER);
        }

        //---------------------------------------------------------------
        private bool get_is_prioritized()
        {
            return m_is_prioritized;
        }

        //---------------------------------------------------------------
        private bool get_is_animating()
        {
            // Both the live animation and the health bar's recent-animation flag keep the UI
            // shown, here and in LateUpdate.
            return m_healthbar.get_is_animating() || m_healthbar.get_was_animating_recently();
        }

        //---------------------------------------------------------------
        public void set_ui_mode()
        {
            m_is_ui_mode = true;
            m_healthbar.set_ui_mode();
            m_status_panel.set_visible(true);
            m_facing_indicator.enabled = false;
        }

        //---------------------------------------------------------------
        public void set_actor(Actor actor)
        {
            m_owner = actor;
            // The model is looked up only for a non-null actor. A null actor leaves the parent
            // unchanged but is still passed to every widget.
            this.attach_to_actor_model(actor != null ? actor.get_model() : null);
            m_healthbar.set_actor(actor);
            m_status_panel.set_actor(actor);
            m_facing_indicator.set_actor(actor);
            if (m_info_panel != null) { m_info_panel.set_actor(actor); }
            m_initialized = true;
            // This marks dirty only if priority changes, so set_dirty below guarantees a refresh
            // in every case.
            set_prioritized(false);
            set_dirty();
        }

        //---------------------------------------------------------------
        public void set_prioritized(bool value)
        {
            // Only a real change raises the flag. For example, false→true sets it, while true→true
            // leaves it as it was; |= never clears a pending refresh.
            m_dirty |= (value != m_is_prioritized);
            m_is_prioritized = value;
        }

        //---------------------------------------------------------------
        public void set_dirty()
        {
            // Calls made before set_actor are ignored, so they neither refresh the health bar nor
            // reattach.
            if (m_initialized)
            {
                m_dirty = true;
                m_healthbar.set_dirty();
                // Reattaches when the owner's model has been replaced since the last attach.
                if (m_owner != null && m_current_attached_model != m_owner.get_model()) {
                    this.attach_to_actor_model(m_owner.get_model());
                }
            }
        }

        //---------------------------------------------------------------
        public void mark_for_destruction()
        {
            // The widgets are hidden at once, and the component itself is removed on the next
            // Update.
            m_should_destroy = true;
            m_healthbar.gameObject.SetActive(false);
            m_status_panel.set_visible(false);
            m_health_panel.gameObject.SetActive(false);
            m_facing_indicator.gameObject.SetActive(false);
        }

        //---------------------------------------------------------------
        public override void notify_damage_dealt(ref N_game.Event_Listener.event_damage_dealt e)
        {
            if (e.should_be_reflected_in_ui)
            {
                m_healthbar.set_dirty();
            }
        }

        //---------------------------------------------------------------
        public override void notify_healing_dealt(ref N_game.Event_Listener.event_healing_dealt e)
        {
            m_healthbar.set_dirty();
        }

        //---------------------------------------------------------------
        void Update()
        {
            if (m_should_destroy)
            {
                // This destroys only this component, not its GameObject; OnDestroy then
                // unregisters both listeners.
                DestroyImmediate(this);
                return;
            }

            if (m_initialized)
            {
                if (m_is_ui_mode)
                {
                    // In UI mode the panels are forced active on every frame, whether or not the
                    // flag is raised.
                    m_health_panel.gameObject.SetActive(true);
                    m_status_panel.gameObject.SetActive(true);
                }
                else if (m_dirty)
                {
                    // Example: not prioritized but health bar animating → the anchor and panels
                    // are shown, but the info panel stays hidden because it needs priority.
                    if (this.get_is_prioritized() || this.get_is_animating())
                    {
                        if (m_info_panel != null && this.get_is_prioritized())
                        {
                            m_info_panel.set_visible(true);
                        }

                        m_visuals_anchor.SetActive(true);
                        m_health_panel.gameObject.SetActive(true);
                        m_status_panel.set_visible(true);
                    }
                    else
                    {
                        // Only neutral actors lose the whole visuals anchor when idle; actors on
                        // other teams keep it and lose just the panels.
                        if (m_owner.get_team() == E_team.neutral)
                        {
                            m_visuals_anchor.SetActive(false);
                        }

                        m_health_panel.gameObject.SetActive(false);
                        m_status_panel.set_visible(false);

                        if (m_info_panel != null)
                        {
                            m_info_panel.set_visible(false);
                        }
                        //
                        // reset offset
                        //
                        transform.localPosition = m_model_local_offset;
                    }
                    // Cleared in both branches. Once an animation ends, the panels stay up until
                    // something raises the flag again.
                    m_dirty = false;
                }
            }
        }

        //---------------------------------------------------------------
        void LateUpdate()
        {
            if (this.get_is_prioritized() || this.get_is_animating())
            {
                if (m_is_ui_mode == false)
                {
                    //
                    // adjust UI position to show at the same height regardless of model size
                    //
                    Vector3 up_global = -Camera_Controller.GS().get_active_camera_transform().forward.normalized;
                    // The camera's screen-up in world space is the negated forward vector; it is
                    // turned into the parent's local space and lengthened to 5 units.
                    Vector3 up_local = 5.0f * transform.parent.InverseTransformDirection(up_global);

                    Vector3 parent_scale = transform.parent.localScale;
                    // Inverting the parent's y scale cancels it on y. For example, a parent y
                    // scale of 2 halves the local y lift, so the world lift stays the same. x and
                    // z are multiplied by the parent scale, not divided.
                    parent_scale.y = 1.0f / parent_scale.y;

                    up_local = Vector3.Scale(up_local, parent_scale);
                    // Always built from the stored offset, so the lift never builds up from frame
                    // to frame; Update restores the bare offset when it hides the panels.
                    transform.localPosition = m_model_local_offset + up_local;
                }
            }
        }

        //----------------------------------------------------------------    
        private void attach_to_actor_model(Actor_Model model)
        {
            if (m_is_ui_mode == false && model != null)
            {
                //
                // offset this transform so it sits on top of the actor
                //
                // x offset should align with the shadow transform, 
                //   which should be the visual center of this actor

                Vector3 offset = m_initial_local_offset;
                // Shifts x by the shadow's local x so that the UI is centred over the shadow.
                offset.x += model.get_shadow_renderer().transform.localPosition.x;
                // Set before SetParent with worldPositionStays false, so this value is kept as the
                // local position under the sprite.
                transform.localPosition = offset;

                //
                // attach to sprite transform
                //
                transform.SetParent(model.get_sprite_renderer().transform, false);
                Vector3 scale = transform.localScale;
                Vector3 parent_scale = transform.parent.localScale;
                // Folds the camera-facing vertical scale factor into the parent's y scale before
                // the compensation below.
                parent_scale.y = parent_scale.y / Face_Camera_Component.C_VERTICAL_SCALE_FACTOR;
                // Dividing by the parent's scale on each axis cancels the parent's scaling, and
                // -|x| always mirrors x. For example, own (1,1,1) and parent x of -2 give x =
                // -0.5.
                transform.localScale = new Vector3(-1 * Mathf.Abs(scale.x / parent_scale.x), scale.y / parent_scale.y, scale.z / parent_scale.z);

                //
                // store new offset
                //
                m_model_local_offset = transform.localPosition;
                m_current_attached_model = model; // needed to determine when we've changed models.
            }
        }
    } // public class UI_Actor_Stand : N_game.Event_Listener
} // namespace N_combat_path
