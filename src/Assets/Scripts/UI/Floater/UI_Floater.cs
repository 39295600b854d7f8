/*
 * Places a world-space text label with a shadow copy near an actor and lifts it upward over a
 * given number of milliseconds. The label starts at an offset along a direction plus a fixed
 * height, then rises along a cube-out ease. When the time is up it notifies its UI_Floater_Manager
 * once. set_manager must be called before the floater finishes.
 */
using N_combat_path;
using UnityEngine;
using UnityEngine.UI;

namespace N_combat_path {
public class UI_Floater : MonoBehaviour {

	[SerializeField] private UnityEngine.UI.Text	m_text_label		= null;
	[SerializeField] private UnityEngine.UI.Text	m_shadow_label		= null;

	[SerializeField] private float	m_offset_scale		= 1f;
	[SerializeField] private int	m_normal_font_size	= 0;
	[SerializeField] private int	m_bold_font_size	= 0;

	private int				m_tween_time			= 0;
	private int				m_current_time			= 0;

	private Vector3			m_spawn_position		= Vector3.zero;
	private Vector3			m_current_offset		= Vector3.zero;
	private Vector3			m_direction				= Vector3.zero;

	private UI_Floater_Manager m_manager			= null;
	private Transform		m_cached_transform		= null;

	private void Awake() {
		m_cached_transform		= transform;
	}

	public void set_manager(UI_Floater_Manager manager) {
		m_manager = manager;
	}

	public void initialize(Actor target, Vector3 direction, bool should_be_bold, string label, Color color, int duration) {
		// The position is captured once, so the floater does not follow the actor if it moves.
		m_spawn_position = target.get_model().transform.position;
		m_direction = direction;

		if(should_be_bold) {
			m_text_label.fontSize	= m_bold_font_size;
			m_shadow_label.fontSize = m_bold_font_size;
		} else {
			m_text_label.fontSize	= m_normal_font_size;
			m_shadow_label.fontSize = m_normal_font_size;
		}

		m_text_label.text = label;
		m_text_label.color = color;
		m_shadow_label.text = label;

		// The starting offset has the same form as the Update offset at ease 0, so the first frame
		// does not jump.
		m_current_offset = (m_offset_scale * m_direction);
		m_current_offset += new Vector3(0f, 0.85f, 0f);
		m_tween_time = duration;
		m_current_time = 0;
		m_cached_transform.position = m_spawn_position + m_current_offset;
	}

	private void Update() {

		if(m_current_time < m_tween_time) {
			// Time is counted in truncated whole milliseconds. On the last frame, percent can go
			// slightly above 1.
			m_current_time += (int)(1000.0f * Time.deltaTime);
			float percent = m_current_time / (1.0f * m_tween_time);
			m_current_offset = (m_offset_scale * m_direction) + (Ease.CubeOut(percent) * Vector3.up);
			m_current_offset += new Vector3(0f, 0.85f, 0f);
			m_cached_transform.position = m_spawn_position + m_current_offset;
			// Once the time reaches the duration, the outer check fails on later frames, so the
			// manager is notified only once and the floater stops moving.
			if(m_current_time >= m_tween_time){
				m_manager.notify_floater_complete(this);
			}
		}
	}
}

}
