/*
 * Owns the floating callouts for one actor. It picks a callout type from combat events, spawns
 * callouts from a prefab under an anchor, and counts how many are still alive. Each callout
 * reports back through notify_callout_complete when it expires. While any callout is alive,
 * LateUpdate moves the whole stand to the screen position of the actor model's callout anchor.
 * set_actor must be called before any callout is shown, because LateUpdate reads the cached model.
 */
using System;
using UnityEngine;
using N_game;
using N_combat_path;

namespace N_combat_path {
public class UI_Damage_Stand : MonoBehaviour {

    [SerializeField] private Transform m_callout_anchor             = null;
    [SerializeField] private UI_Damage_Callout m_callout_prefab     = null;

    private Actor m_owner                           = null;
    private Actor_Model m_current_attached_model    = null;
    private int m_current_callout_count             = 0;

    private const string C_FALL_DAMAGE_EFFECT_NAME      = "fall_damage_effect";
    private const string C_BOUNCE_DAMAGE_EFFECT_NAME    = "bounce_damage_effect";

    public void set_actor(Actor actor) {
        m_owner = actor;
        m_current_attached_model = actor.get_model();
    }

    /// <summary>
    /// Caches the model again only when the actor has swapped models, so LateUpdate follows the new
    /// model's anchor.
    /// </summary>
    public void set_dirty() {
        if(m_owner != null && m_current_attached_model != m_owner.get_model()) {
            set_actor(m_owner);
        }
    }

    /// <summary>
    /// The type is chosen in this order: fall effect, bounce effect, collision category, then
    /// backstab. A backstab that is also fall damage is shown as fall. Damage is truncated to an
    /// int.
    /// </summary>
    public void display_event(ref Event_Listener.event_damage_dealt e) {
        int damage = (int)e.damage;
        var callout_type = UI_Damage_Callout.E_Callout_Type.ECT_Damage;
        if(e.effect.name.Equals(C_FALL_DAMAGE_EFFECT_NAME)) {
            callout_type = UI_Damage_Callout.E_Callout_Type.ECT_Damage_Fall;
        } else if(e.effect.name.Equals(C_BOUNCE_DAMAGE_EFFECT_NAME)) {
            callout_type = UI_Damage_Callout.E_Callout_Type.ECT_Damage_Bounce;
        } else if(e.category == E_Damage_Category.Collision) {
            callout_type = UI_Damage_Callout.E_Callout_Type.ECT_Damage_Collision;
        } else if(e.is_backstab) {
            callout_type = UI_Damage_Callout.E_Callout_Type.ECT_Backstab;
        }

        var callout = GameObject.Instantiate(m_callout_prefab);
        // worldPositionStays is false, so the prefab keeps its local layout relative to the
        // anchor.
        callout.transform.SetParent(m_callout_anchor, false);
        callout.initialize(this, damage, callout_type, e.type);
        m_current_callout_count++;
    }

    public void display_event(ref Event_Listener.event_healing_dealt e) {
        var callout = GameObject.Instantiate(m_callout_prefab);
        callout.transform.SetParent(m_callout_anchor, false);
        callout.initialize(this, e.healing, UI_Damage_Callout.E_Callout_Type.ECT_Healing);
        m_current_callout_count++;
    }
    
    public void display_event(ref Event_Listener.event_resource_updated e) {
        // Zero deltas spawn nothing. Nonzero deltas are truncated toward zero, so 2.7 is shown as
        // +2.
        if(Mathf.Abs(e.delta_value) > 0.0f) {
            var callout = GameObject.Instantiate(m_callout_prefab);
            callout.transform.SetParent(m_callout_anchor, false);
            callout.initialize(this, (int)e.delta_value, UI_Damage_Callout.E_Callout_Type.ECT_Resource_Update, E_Damage_Type.None, e.resource_name);
            m_current_callout_count++;
        }
    }

    public void notify_callout_complete() {
        m_current_callout_count--;
    }

    private void LateUpdate() {
        if(m_current_callout_count > 0) {
            var envig_pos_3d = m_current_attached_model.get_damage_callout_anchor().position;
            var envig_pos_2d = Camera_Controller.GS().get_active_camera().WorldToScreenPoint(envig_pos_3d);
            var camera_size = new Vector2(Camera_Controller.GS().get_active_camera().pixelRect.width, Camera_Controller.GS().get_active_camera().pixelRect.height);
            var canvas_size = Combat_Path_UI.GS().get_canvas_resolution();
            // Screen pixels are scaled to canvas units. With a 1920x1080 camera and a 1280x720
            // canvas, the screen point (960,540) becomes (640,360).
            var ui_position = new Vector2(canvas_size.x * envig_pos_2d.x / camera_size.x, canvas_size.y * envig_pos_2d.y / camera_size.y);
            var transform_2d = transform as RectTransform;
            transform_2d.anchoredPosition = new Vector2(ui_position.x, ui_position.y);
        }
    }
}

}
