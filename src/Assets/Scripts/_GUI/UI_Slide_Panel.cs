/*
 * Drives a panel's hide and reveal animations through an Animator, making it wait for other panels
 * first. slide_in hides the panel and slide_out reveals it. Each records the wanted state,
 * forwards the request to the matching dependency list, and sets a flag only if an animation is
 * needed. Update plays the animation once every dependency reports is_finished_sliding. The
 * completion callbacks record the new state, fire listeners, and re-flag the panel if the wanted
 * state changed meanwhile.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UI_Slide_Panel : MonoBehaviour {
	public bool                              log_actions;
	
	/////////////////////////////////////////
	// Inspector Visible
	[SerializeField]
	private Animator                         m_animator;
	/// <summary>
	/// Animator state names whose hashes are cached by recompute_anim_id_hashes, so change them at
	/// runtime only through set_animation_ids.
	/// </summary>
	[SerializeField]
	private string                           m_slide_in_anim_id  = "slide_button_slide_in";
	[SerializeField]
	private string                           m_slide_out_anim_id = "slide_button_slide_out";
	[SerializeField]
	private List<UI_Slide_Panel>             m_slide_out_dependencies;
	[SerializeField]
	private List<UI_Slide_Panel>             m_slide_in_dependencies;
	[SerializeField]
	private List<UnityEngine.Events.UnityEvent> m_on_slide_out_complete;
	[SerializeField]
	private List<UnityEngine.Events.UnityEvent> m_on_slide_in_complete;
	
	/////////////////////////////////////////
	// Data-Members
	private bool	                         m_is_revealed;
	/// <summary>
	/// The state the last slide_in or slide_out asked for; m_is_revealed only changes when an
	/// animation reports completion.
	/// </summary>
	private bool	                         m_desired_is_revealed;
	private int                              m_slide_in_anim_hash;
	private int                              m_slide_out_anim_hash;
	
	private bool	                         m_dirty;
	
	private void Awake() {
		// Lists left unset in the inspector are created empty, so the loops and
		// add_slide_in_dependency never see null.
		if (m_slide_in_dependencies == null) {
			m_slide_in_dependencies = new List<UI_Slide_Panel>();
		}
		if (m_slide_out_dependencies == null) {
			m_slide_out_dependencies = new List<UI_Slide_Panel>();
		}
		recompute_anim_id_hashes();
	}
	
	public void set_animation_ids(string slide_in_anim_id, string slide_out_anim_id)
	{
		m_slide_in_anim_id  = slide_in_anim_id;
		m_slide_out_anim_id = slide_out_anim_id;
		recompute_anim_id_hashes();
	}
	
	public void add_slide_in_dependency(UI_Slide_Panel panel)
	{
		m_slide_in_dependencies.Add (panel);
	}
	public void remove_slide_in_dependency(UI_Slide_Panel panel)
	{
		m_slide_in_dependencies.Remove (panel);
	}
	
	[ContextMenu("Slide In")]
	public void slide_in()
	{
		log("slide in triggered");
		m_desired_is_revealed = false;

		// Look through the slide in dependencies to see if we're up first
		foreach (UI_Slide_Panel panel in m_slide_in_dependencies) {
			panel.slide_in ();
		}
		
		// Work is flagged only when a hide animation is needed: a revealed panel or a slide-out in
		// progress is flagged, while a panel that is hidden and idle plays nothing.
		m_dirty = m_is_revealed || is_playing_slide_out_animation();
		log ("   end of slide in func");
	}
	
	[ContextMenu("Slide Out")]
	public void slide_out()
	{
		log("slide out triggered");
		m_desired_is_revealed = true;

		// Look through the slide out dependencies to see if we're up first
		foreach (UI_Slide_Panel panel in m_slide_out_dependencies) {
			panel.slide_out();
		}
		
		// Mirror of slide_in: the panel is flagged when it is hidden or mid slide-in.
		m_dirty = !m_is_revealed || is_playing_slide_in_animation ();
		log ("   end of slide out func");
	}
	
	public void animation_completed()
	{
		// Marks the wanted state as reached without firing listeners or re-flagging.
		m_is_revealed = m_desired_is_revealed;
	}
	
	public void animation_in_completed()
	{
		log ("anim in completed triggered");
		m_is_revealed = false;
		// fire the events
		if (m_on_slide_in_complete != null && m_on_slide_in_complete.Count > 0) {
			foreach(UnityEngine.Events.UnityEvent e in m_on_slide_in_complete) {
				e.Invoke();
			}
		}
		
		// If slide_out was called while this hide ran, the flag makes Update play the reveal next.
		if (m_desired_is_revealed != m_is_revealed) {
			m_dirty = true;
		}
		log ("   end of anim in completed func");
	}
	
	public void animation_out_completed()
	{
		log ("anim out completed triggered");
		m_is_revealed = true;
		// fire the events
		if (m_on_slide_out_complete != null && m_on_slide_out_complete.Count > 0) {
			foreach(UnityEngine.Events.UnityEvent e in m_on_slide_out_complete) {
				e.Invoke();
			}
		}

		// If slide_in was called during the reveal, the flag makes Update play the hide next.
		if (m_desired_is_revealed != m_is_revealed) {
			m_dirty = true;
		}
		log ("   end of anim out completed func");
	}
	
	public bool is_revealed()
	{
		return m_is_revealed;
	}
	
	public bool is_finished_sliding()
	{
		bool can_slide = true;
		// Finished means every dependency for the wanted direction is finished, checked
		// recursively, and this panel's recorded state matches the wanted one.
		if (m_desired_is_revealed) {
			// look through slide out dependencies
			for (int i = 0; i < m_slide_out_dependencies.Count; i ++) {
				if (!m_slide_out_dependencies[i].is_finished_sliding()) {
					can_slide = false;
					break;
				}
			}
		} else {
			// look through slide in dependencies
			for (int i = 0; i < m_slide_in_dependencies.Count; i ++) {
				if (!m_slide_in_dependencies[i].is_finished_sliding()) {
					can_slide = false;
					break;
				}
			}
		}
		
		if (can_slide) {
			can_slide = m_desired_is_revealed == m_is_revealed;
		}
		return can_slide;
	}
	
	private void Update() {
		if (m_dirty) {
			if (m_desired_is_revealed) {
				// look through slide out dependencies
				bool can_slide = false;
				// can_slide set to true here means a dependency is still sliding, so this panel
				// waits and keeps its flag for the next frame.
				foreach (UI_Slide_Panel panel in m_slide_out_dependencies) {
					if (!panel.is_finished_sliding())
					{
						can_slide = true;
						break;
					}
				}
				
				// play the anim
				if (!can_slide) {
					log("start slide out anim");
					m_animator.Play(m_slide_out_anim_id);
					m_dirty = false;
				}
			} else {
				// look through slide in dependencies
				bool can_slide = false;
				foreach (UI_Slide_Panel panel in m_slide_in_dependencies) {
					if (!panel.is_finished_sliding())
					{
						can_slide = true;
						break;
					}
				}
				
				// play the anim
				if (!can_slide) {
					log ("start slide in anim");
					m_animator.Play(m_slide_in_anim_id);
					m_dirty = false;
				}
			}
		}
	}
	
	private bool is_playing_slide_in_animation()
	{
		return m_animator.GetCurrentAnimatorStateInfo(0).fullPathHash == m_slide_in_anim_hash;
	}
	private bool is_playing_slide_out_animation()
	{
		return m_animator.GetCurrentAnimatorStateInfo(0).fullPathHash == m_slide_out_anim_hash;
	}
	
	private void recompute_anim_id_hashes()
	{
		// fullPathHash is built from the layer name, a dot and the state name, so these cached
		// values compare directly with the animator's current state on layer 0.
		m_slide_in_anim_hash  = Animator.StringToHash(m_animator.GetLayerName(0) + "." + m_slide_in_anim_id);
		m_slide_out_anim_hash = Animator.StringToHash(m_animator.GetLayerName(0) + "." + m_slide_out_anim_id);
	}
	
	private void log(string msg)
	{
		if (log_actions) {
			// Prints the name, revealed, wanted and flag state before the message, with the object
			// as log context.
			Debug.Log (gameObject.name + " " + m_is_revealed + " " + m_desired_is_revealed + " " + m_dirty + " " + msg, this.gameObject);
		}
	}
}
