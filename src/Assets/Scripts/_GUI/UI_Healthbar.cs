/*
 * Shows an actor's health as a number and a masked bar, easing the shown value toward the actor's
 * health whenever the bar is flagged dirty. Update restarts the ease from the on-screen value on
 * each health change. It keeps the flag set and nudges the parent UI_Actor_Stand until the ease
 * ends, then runs a one-second countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using N_combat_path;


public class UI_Healthbar : MonoBehaviour {
	/////////////////////////////////////////
	// Constants
	private const int        C_ANIMATION_COOLDOWN = 1000;
	/// <summary>
	/// Ease length, in the same millisecond units that Update feeds in; 0250 is plain decimal 250,
	/// since C# has no octal literals.
	/// </summary>
	[SerializeField]
	private int              m_animation_duration = 0250;
				
	/////////////////////////////////////////
	// Inspector Visible
	[SerializeField]
	private Text             m_health_label;
	[SerializeField]
	private Mask             m_color_mask;
	[SerializeField]
	private EaseType         m_ease_type;

	
	/////////////////////////////////////////
	// Data-Members
	private UI_Actor_Stand   m_parent_stand;
	
	private Actor            m_actor;
	private float            m_full_mask_width;
	private bool             m_is_ui_mode;
	
	// Animation values
	private float            m_current_target_health;
	private EasedValue       m_display_health;
	private int              m_time_since_last_change;

	private bool             m_is_visible;
	private bool             m_dirty;
		
	private void Awake() {
		m_full_mask_width = m_color_mask.rectTransform.rect.width;
		m_parent_stand    = transform.parent.GetComponent<UI_Actor_Stand>();
	}

	public bool get_is_animating() {
		// True while the actor's health differs from the last target Update picked up, not while
		// the ease is still running.
		return (m_actor != null) && (m_actor.get_health() != m_current_target_health);
	}

	public bool get_was_animating_recently() {
		return m_time_since_last_change > 0;
	}
	
	public void set_ui_mode () {
		m_is_ui_mode = true;
	}
	
	public void set_actor(Actor actor) {
		m_dirty = actor != m_actor;
		m_actor = actor;
	}

	public void set_dirty () {
		m_dirty = true;
	}
	
	private void Update() {
		if (m_dirty && m_actor != null) {
			// Check to see if the health changed
			int new_health = m_actor.get_health();
			// The new ease starts from wherever the bar is drawn now, so a hit mid-animation
			// carries on smoothly instead of jumping.
			if (m_display_health == null || new_health != m_current_target_health) {
				float last_health = m_display_health != null ? m_display_health.evaluate() : new_health;
				m_display_health = new EasedValue(Ease.FromType(m_ease_type), m_animation_duration, last_health, new_health);
				m_current_target_health = new_health;
				m_time_since_last_change = C_ANIMATION_COOLDOWN;
			}
			
			// Evaluate the easing function
			m_display_health.update_time_with_delta((int) (0001.0f * Time.deltaTime * 1000.0f));
			float h = m_display_health.evaluate();
			m_health_label.text = string.Empty + (int)h;
			// Mask width scales with h over max hitpoints: with full width 200, h 30 and max 60,
			// the width is 100.
			m_color_mask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_full_mask_width * (h / (1.0f * m_actor.get_max_hitpoints())));
			
			// Check to see if we're animating atm
			m_dirty = false;
			if (!m_display_health.is_finished()) {
				m_parent_stand.set_dirty();
				m_dirty = true;
			}
		}
		
		// Check for animation cooldown
		if (m_time_since_last_change >= 0) {
			// Counts down from 1000 ms after the last change; crossing below zero marks the stand
			// dirty once, closing the recent-change window.
			m_time_since_last_change -= (int) (0001.0f * Time.deltaTime * 1000.0f);
			if (m_time_since_last_change < 0) {
				m_parent_stand.set_dirty();
			}
		}
	}
	
	private void LateUpdate() {
		// Outside UI mode, the label's x scale is -1 while the actor's sprite renderer has a
		// negative x scale, and 1 otherwise.
		if (!m_is_ui_mode && m_actor != null) {
			if (m_actor.get_model ().get_sprite_renderer().transform.localScale.x < 0.0f) {
				m_health_label.transform.localScale = new Vector3 (-1.0f, 1.0f, 1.0f);
			} else {
				m_health_label.transform.localScale = Vector3.one;
			}
		}
	}
}
