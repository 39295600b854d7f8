/*
 * Shows one ability slot inside a UI_Action_Detail panel and forwards clicks and hovers to
 * Combat_Path_Control_System. Setters only store values and raise a dirty flag; Update then
 * refreshes the sprite, alpha, highlights, click listeners and resource counter in a single pass.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace N_combat_path
{
	public class UI_Ability_Button : MonoBehaviour
	{
		[SerializeField] private Image m_ability_image;
		[SerializeField] private Image m_disabled_filter_image;
		[SerializeField] private Image m_is_selected_highlight;
		[SerializeField] private Image m_is_passive_ability_highlight;
		[SerializeField] private EventTrigger m_event_trigger;
		[SerializeField] private UI_Ability_Button_Resource_Counter m_resource_counter;

		/**
		 * Ability Button Script: 
		 * 	OnClick: Ask Control to select this ability
		 * 	OnMouseOverEnter: Ask Control To Hover This Ability
		 * 	OnMouseOverExit: Tell Control To Unhover This Ability
		 */

		private Sprite m_sprite;
		private Ability_Info m_info;
		private Actor m_owner;
		private Combat_Resource_Package m_resources;
		private bool m_is_enabled = false;
		private bool m_is_selected = false;
		private UI_Action_Detail m_parent_panel;

		private bool m_is_dirty = false;

		#region INITIALIZE
		/// <summary>
		/// The disabled filter image doubles as the resource counter's cooldown fill. The parent
		/// UI_Action_Detail found here gates clicks through panels_done_sliding.
		/// </summary>
		void Awake()
		{
			m_resource_counter.set_cooldown_fill_image( m_disabled_filter_image );
			m_parent_panel = gameObject.GetComponentInParent< UI_Action_Detail >();
		}
		#endregion

		public Ability_Info get_ability_info() { return m_info; }
		#region SETTERS
		public void set_sprite( Sprite sprite )
		{
			m_is_dirty |= m_sprite != sprite;
			m_sprite = sprite;
		}

		/// <summary>
		/// The button is marked dirty unconditionally, so re-applying the same info still rebuilds
		/// the resource counter.
		/// </summary>
		public void set_ability( Ability_Info info, Actor owner, Combat_Resource_Package resources )
		{
			m_is_dirty |= true;

			m_info = info;
			m_owner = owner;
			m_resources = resources;
		}

		public void set_is_enabled( bool value )
		{
			m_is_dirty |= ( m_is_enabled != value );
			m_is_enabled = value;
		}

		public void set_is_selected( bool value )
		{
			m_is_dirty |= ( m_is_selected != value );
			m_is_selected = value;
		}
		#endregion

        #region INPUT_CALLBACKS
		/// <summary>
		/// A click selects the ability only when the panels have finished sliding, the button is
		/// enabled, and the info yields an ability for this owner.
		/// </summary>
		public void on_click()
		{
			if( m_parent_panel.panels_done_sliding() &&
				m_is_enabled && 
				m_info != null &&
				m_info.get_ability( m_owner ) != null )
			{
				Combat_Path_Control_System.GS().select_ability( m_info );
			}
		}

		public void on_hover_enter()
		{
			Combat_Path_Control_System.GS().hover_ability( m_info );
		}

		public void on_hover_exit()
		{
			// Exiting sends null, which clears the hovered ability.
			Combat_Path_Control_System.GS().hover_ability( null );
		}
        #endregion

		#region MONOBEHAVIOR
		private void Update()
		{
			if( m_is_dirty )
			{
				m_ability_image.sprite = m_sprite;
				// A disabled button keeps its colour but is drawn at 25% alpha.
				m_ability_image.color = new Color( m_ability_image.color.r, m_ability_image.color.g, m_ability_image.color.b, m_is_enabled ? 1.0f : 0.25f );

				// Info with no ability for this owner counts as passive: it shows the passive
				// highlight, never the selected one, and its persistent PointerDown and
				// PointerClick listeners are switched Off instead of RuntimeOnly.
				bool is_passive = m_info.get_ability( m_owner ) == null;
				m_is_selected_highlight.enabled = m_is_selected && !is_passive;
				m_is_passive_ability_highlight.enabled = is_passive;

				UnityEngine.Events.UnityEventCallState state = UnityEngine.Events.UnityEventCallState.RuntimeOnly;
				if( is_passive )
				{
					state = UnityEngine.Events.UnityEventCallState.Off;
				}

				foreach( EventTrigger.Entry entry in m_event_trigger.triggers )
				{
					if( entry.eventID == EventTriggerType.PointerDown || entry.eventID == EventTriggerType.PointerClick )
					{
						for( int i = 0; i < entry.callback.GetPersistentEventCount(); ++i )
						{
							entry.callback.SetPersistentListenerState( i, state );
						}
					}
				}

				m_resource_counter.initialize( m_info, m_owner, m_resources );

				m_is_dirty = false;
			}
		}
		#endregion
	}
}
