/*
 * Shows one ability coin as three stacked images, a coin plus highlight and lock overlays, whose
 * enabled flags are its only state. A null sprite blanks the slot, hiding both overlays whatever
 * flags are passed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace N_game
{
	public class UI_Skill_Coin : MonoBehaviour
	{
		//--------------------------------------------------------------
		[SerializeField] private Image m_coin;
		[SerializeField] private Image m_highlight;
		[SerializeField] private Image m_lock;
		
		public void initialize(Sprite sprite, bool is_highlighted, bool is_locked)
		{
			if (sprite == null)
			{
				m_coin.enabled = false;
				m_highlight.enabled = false;
				m_lock.enabled = false;
			}
			else
			{
				m_coin.enabled = true;
				m_coin.sprite = sprite;
				m_highlight.enabled = is_highlighted;
				m_lock.enabled = is_locked;
			}
		}
		
		public void set_is_highlighted(bool value)
		{
			m_highlight.enabled = value;
		}
		
		public void unlock()
		{
			m_lock.enabled = false;
		}
		
		/// <summary>
		/// Lock state is read back from the lock overlay's visibility, so initialize() and unlock()
		/// are what change it.
		/// </summary>
		public bool get_is_locked()
		{
			return m_lock.enabled;
		}
	}//End of class UI_Skill_Coin
}//End of namespace N_game
