/*
 * Keeps a shared reference to the first save popup to wake, so other code can reach it through
 * GS() and play its save animation with on_save(). GS() returns null until an instance has run
 * Awake.
 */
using UnityEngine;


namespace N_game
{

	public class UI_Save_Popup : MonoBehaviour
	{
		//--------------------------------------------------------------
		[SerializeField] private Animator m_animator;
		[SerializeField] private string m_animation_trigger_id;
		
		//--------------------------------------------------------------
		private static UI_Save_Popup m_self_reference;
		
		//--------------------------------------------------------------
		public static UI_Save_Popup GS() { return m_self_reference; }
		
		//--------------------------------------------------------------
		void Awake()
		{
			// Singleton check
			if (m_self_reference == null)
			{
				// A later instance leaves the existing reference in place.
				m_self_reference = this;
			}
		}
		
		public void on_save()
		{
			m_animator.SetTrigger(m_animation_trigger_id);
		}
	}//End of class UI_Save_Popup
}//End of namespace N_game
