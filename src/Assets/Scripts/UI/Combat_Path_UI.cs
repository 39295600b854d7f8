/*
 * Builds and maintains the combat screen UI: a stand and a damage stand for each actor, the
 * planning character bars, and the banners, menus and panels used across battle phases. initialize
 * registers this object with the event system, creates the action-detail, conversation and
 * tutorial instances, and makes stands for every actor Combat_Path reports. Spawn, death and
 * removal events then add or retire stands through two dictionaries keyed by Actor, and damage,
 * healing and resource events go to that actor's damage stand. Highlight and hover calls only
 * record the actor and set a dirty flag, which Update applies to the stands once per frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using N_combat_path;
using N_game;

public class Combat_Path_UI : Event_Listener 
{
	public bool m_show_debug_gui = true;

	const string COMBAT_PATH_UI_LISTENER = "combat_path_ui";

	[SerializeField] private Canvas m_canvas;
	[SerializeField] private CanvasScaler m_canvas_scaler;
	[SerializeField] private Camera m_camera;
	
	[SerializeField] private UI_Actor_Stand m_ally_ui_actor_stand_prefab;
	[SerializeField] private UI_Actor_Stand m_enemy_ui_actor_stand_prefab;
	[SerializeField] private Transform m_damage_stand_anchor;
	[SerializeField] private UI_Damage_Stand m_damage_stand_prefab;

	[SerializeField] private Transform m_interactive_anchor;
	[SerializeField] private Transform m_cinematic_anchor;
	[SerializeField] private Transform m_planning_anchor;

	[SerializeField] private UI_Slide_Panel m_top_left_panel;
	[SerializeField] private UI_Slide_Panel m_bottom_right_panel;
	[SerializeField] private UI_Character_Bar m_ally_character_bar;
	[SerializeField] private UI_Character_Bar m_ally_complete_character_bar;
	[SerializeField] private UI_Action_Detail m_action_detail_prefab;
	[SerializeField] private Transform m_action_detail_anchor;
	[SerializeField] private UI_Planning_Status_Panel m_planning_status_panel;

	[SerializeField] private Conversation_UI_Controller m_conversation_ui_prefab;
	[SerializeField] private Transform m_conversation_ui_anchor;

	[SerializeField] private UI_Tutorial_Slide m_tutorial_slide_prefab;
	[SerializeField] private Transform m_tutorial_slide_anchor;

	[SerializeField] private UI_Battle_Menu m_battle_menu;
	[SerializeField] private GameObject m_exit_view_map_button;

	[SerializeField] private UI_Skill_Menu m_customization_ui;
	[SerializeField] private UI_Settings_Menu m_settings_menu;

	[SerializeField] private UI_Slide_Panel m_planning_banner;
	[SerializeField] private UI_Slide_Panel m_execution_banner;
	[SerializeField] private UI_Slide_Panel m_enemy_turn_banner;

	[SerializeField] private UI_Slide_Panel m_rotate_menu_panel;

	[SerializeField] public Sprite[] m_status_icon_sprites;
	private bool m_xxx_dialogue_state = false;

	private Dictionary<Actor, UI_Actor_Stand> m_actor_ui_map;
	private Dictionary<Actor, UI_Damage_Stand> m_actor_damage_stand_map;

	private UI_Action_Detail m_action_detail_instance;
	private UI_Tutorial_Slide m_tutorial_ui_instance;

	private static Combat_Path_UI m_self_reference;

	private bool m_dirty = false;
	private Actor m_actor_for_highlight;
	private Actor m_secondary_actor_for_highlight;
	private Actor m_actor_for_hover;
	private Ability_Info m_hovered_ability_for_action_detail;

	#region INITIALIZE
	/// <summary>
	/// m_self_reference is assigned only here, and only on first use, from the first Combat_Path_UI
	/// the scene search returns; every later call reuses that cached object.
	/// </summary>
	public static Combat_Path_UI GS()
	{
		// For debugging main menu scene
		if( m_self_reference == null )
		{
			m_self_reference = ( FindObjectsOfType(typeof(Combat_Path_UI)) as Combat_Path_UI[] )[0];
		}
		return m_self_reference;
	}

	public Canvas get_canvas()
	{
		return m_canvas;
	}

	/// <summary>
	/// The size is read from the sizeDelta of the canvas's RectTransform.
	/// </summary>
	public Vector2 get_canvas_resolution()
	{
		RectTransform rect = m_canvas.transform as RectTransform;
		return rect.sizeDelta;
	}

	/// <summary>
	/// Both actor dictionaries are created here, so this must run before any event callback or
	/// method that reads them; create_planning_ui also needs Combat_Path to already hold its actor
	/// list.
	/// </summary>
	public void initialize()
	{
		Event_System.GS().register_listener( this, COMBAT_PATH_UI_LISTENER );
		m_actor_ui_map = new Dictionary<Actor, UI_Actor_Stand>();
		m_actor_damage_stand_map = new Dictionary<Actor, UI_Damage_Stand>();

		m_action_detail_instance = Instantiate<UI_Action_Detail>( m_action_detail_prefab );
		m_action_detail_instance.transform.SetParent( m_action_detail_anchor, false );

		Conversation_UI_Controller conversation_ui_instance = Instantiate( m_conversation_ui_prefab, Vector3.zero, Quaternion.identity ) as Conversation_UI_Controller;
		conversation_ui_instance.transform.SetParent( m_conversation_ui_anchor, false );

		create_planning_ui();

		m_tutorial_ui_instance = Instantiate( m_tutorial_slide_prefab, Vector3.zero, Quaternion.identity ) as UI_Tutorial_Slide;
		m_tutorial_ui_instance.transform.SetParent( m_tutorial_slide_anchor, false );
	}

	/// <summary>
	/// Actor stands are instantiated without a parent, so they are not children of this object and
	/// must be shown or hidden one by one alongside it.
	/// </summary>
	public void set_visibility( bool value )
	{
		gameObject.SetActive( value );
		foreach( UI_Actor_Stand ui in m_actor_ui_map.Values )
		{
			ui.gameObject.SetActive( value );
		}
	}

	public void set_interactive_visibility( bool value )
	{
		m_interactive_anchor.gameObject.SetActive( value );
		foreach( UI_Actor_Stand ui in m_actor_ui_map.Values )
		{
			ui.gameObject.SetActive( value );
		}
	}

	/// <summary>
	/// Enabling slides out three panels, including the rotate menu panel; disabling slides in only
	/// the top-left and bottom-right panels, leaving the rotate menu panel where it is.
	/// </summary>
	public void set_planning_ui_enabled( bool value )
	{
		if( value )
		{
			m_top_left_panel.slide_out();
			m_rotate_menu_panel.slide_out();
			m_bottom_right_panel.slide_out();
		}
		else
		{
			m_top_left_panel.slide_in();
			m_bottom_right_panel.slide_in();
		}
	}

	/// <summary>
	/// Defeat, victory, objectives and pause all share m_battle_menu, so turning any of them off
	/// closes whichever menu type is open.
	/// </summary>
	public void set_defeat_ui_enabled( bool value )
	{
		if( value )
		{
			m_battle_menu.open( UI_Battle_Menu.E_Menu_Type.EMT_Defeat );
		}
		else
		{
			m_battle_menu.close();
		}
	}
	
	public void set_victory_ui_enabled( bool value )
	{
		if( value )
		{
			m_battle_menu.open( UI_Battle_Menu.E_Menu_Type.EMT_Victory );
		}
		else
		{
			m_battle_menu.close();
		}
	}

	public bool is_battle_menu_animating()
	{
		return m_battle_menu.is_animating();
	}

	/// <summary>
	/// Opening and closing both call toggle_visible, so the calls must come in pairs; two opens in
	/// a row would hide the menu again.
	/// </summary>
	public void show_customization_ui()
	{
		m_customization_ui.toggle_visible();
	}
	
	public void customization_ui_closed()
	{
		m_customization_ui.toggle_visible();
	}

	public void show_settings_ui()
	{
		m_settings_menu.toggle_visible();
	}

	public void settings_ui_closed()
	{
		m_settings_menu.toggle_visible();
	}

	public void show_action_detail( ref Combat_Fate.fate_step fate_step, Ability_Info hovered_ability )
	{
		m_action_detail_instance.set_current_fate_step( ref fate_step );
		m_action_detail_instance.set_hovered_ability( hovered_ability );
	}

	/// <summary>
	/// The highlight and hover setters set m_dirty only when the stored actor changes, so repeated
	/// calls with the same actor cost no Update pass. Only m_actor_for_hover is read back in
	/// Update.
	/// </summary>
	public void highlight_actor( Actor actor )
	{
		m_dirty |= m_actor_for_highlight != actor;
		m_actor_for_highlight = actor;
	}

	public void highlight_secondary_actor( Actor actor )
	{
		m_dirty |= m_secondary_actor_for_highlight != actor;
		m_secondary_actor_for_highlight = actor;	
	}

	public void hover_actor( Actor actor )
	{
		m_dirty |= m_actor_for_hover != actor;
		m_actor_for_hover = actor;
	}

	/// <summary>
	/// Hover is cleared only if this actor is still the hovered one, so a late exit from an earlier
	/// actor does not wipe a newer hover.
	/// </summary>
	public void unhover_actor( Actor actor )
	{
		if( m_actor_for_hover == actor )
		{
			m_dirty = true;
			m_actor_for_hover = null;
		}
	}

	/// <summary>
	/// Each map is checked separately, because destroy_actor_ui removes an actor from
	/// m_actor_ui_map but leaves its damage stand in place.
	/// </summary>
	public void set_actor_ui_dirty( Actor actor )
	{
		if( m_actor_ui_map.ContainsKey( actor ) )
		{
			UI_Actor_Stand ui_stand = m_actor_ui_map[ actor ];
			ui_stand.set_dirty();
		}

		if( m_actor_damage_stand_map.ContainsKey( actor ) )
		{
			UI_Damage_Stand damage_stand = m_actor_damage_stand_map[ actor ];
			damage_stand.set_dirty();
		}
	}

	/// <summary>
	/// Both bars are rebuilt from the active actor list, and the action detail is cleared with an
	/// INVALID step and no ability. The unplanned count is then taken from the rebuilt ally bar.
	/// Every stand is unprioritized here directly, so the hover and highlight fields are cleared
	/// without setting m_dirty.
	/// </summary>
	public void reset_planning_ui()
	{
		m_ally_character_bar.reset();
		m_ally_character_bar.initialize( Combat_Path.GS().get_active_actor_list() );
		m_ally_complete_character_bar.initialize( Combat_Path.GS().get_active_actor_list() );
		m_ally_complete_character_bar.reset();
		Combat_Fate.fate_step null_step = Combat_Fate.fate_step.INVALID;
		show_action_detail( ref null_step, null );
		m_planning_status_panel.set_unplanned_actor_count( m_ally_character_bar.get_character_count() );

		foreach( UI_Actor_Stand ui in m_actor_ui_map.Values )
		{
			ui.set_prioritized( false );
			ui.set_dirty();
		}

		m_actor_for_hover = null;
		m_actor_for_highlight = null;
		m_secondary_actor_for_highlight = null;
	}

	/// <summary>
	/// Moves the actor from the unplanned bar to the completed bar together with its chosen action
	/// and target, and lowers the unplanned count by one.
	/// </summary>
	public void start_ally_action_transition( Actor actor, Ability_Info action, Actor target )
	{
		m_ally_character_bar.remove_actor( actor );
		m_ally_complete_character_bar.add_actor( actor, action, target );
		m_planning_status_panel.reduce_unplanned_actor_count();
	}

	/// <summary>
	/// Every actor in the chain returned by remove_actors_starting_with goes back to the unplanned
	/// bar with no action or target. For a chain [A, B, C] the re-adds run C, B, A and the
	/// unplanned count rises by three.
	/// </summary>
	public void cancel_actor_plan( Actor actor )
	{
		List< Actor > ally_complete_chain = m_ally_complete_character_bar.remove_actors_starting_with( actor );

		for( int i = ally_complete_chain.Count - 1; i >= 0; --i )
		{
			m_ally_character_bar.add_actor( ally_complete_chain[ i ], null, null );
			m_planning_status_panel.increase_unplanned_actor_count();
		}
	}

	public void show_tutorial_slide( Tutorial_Slide next_slide, bool is_final_slide )
	{
		m_tutorial_ui_instance.set_slide( next_slide, is_final_slide );
	}

	public void display_objectives()
	{
		m_battle_menu.open( UI_Battle_Menu.E_Menu_Type.EMT_Pre_Battle );
	}

	public void hide_objectives()
	{
		m_battle_menu.close();
	}

	public void display_exit_view_map_button()
	{
		m_exit_view_map_button.SetActive( true );
	}

	public void hide_exit_view_map_button()
	{
		m_exit_view_map_button.SetActive( false );
	}

	public void display_planning_banner()
	{
		m_planning_banner.slide_out();
	}

	public void display_execution_banner()
	{
		m_execution_banner.slide_out();
	}

	public void display_enemy_turn_banner()
	{
		m_enemy_turn_banner.slide_out();
	}

	public void toggle_combat_menu()
	{
		m_battle_menu.toggle( UI_Battle_Menu.E_Menu_Type.EMT_Pause );
	}
	#endregion

	#region EVENT_CALLBACKS
	public override void notify_actor_spawned( ref event_actor_spawned e ) 
	{
		create_ui_for_actor( e.actor );
	}
	
	/// <summary>
	/// Death and removal are handled the same way: both retire the actor's stand.
	/// </summary>
	public override void notify_actor_died( ref event_actor_died e )
	{
		destroy_actor_ui( e.target );
	}
	
	public override void notify_actor_removed( ref event_actor_removed e )
	{
		destroy_actor_ui( e.actor );
	}

	/// <summary>
	/// Damage and resource events are shown only when flagged should_be_reflected_in_ui, while
	/// healing is shown whenever the target has a damage stand.
	/// </summary>
	public override void notify_damage_dealt( ref event_damage_dealt e )
	{
		if( e.should_be_reflected_in_ui && 
		    m_actor_damage_stand_map.ContainsKey( e.target ) )
		{
			m_actor_damage_stand_map[ e.target ].display_event( ref e );
		}
	}

	public override void notify_healing_dealt( ref event_healing_dealt e )
	{
		if( m_actor_damage_stand_map.ContainsKey( e.target ) )
		{	
			m_actor_damage_stand_map[ e.target ].display_event( ref e );
		}
	}

	public override void notify_resource_updated( ref event_resource_updated e )
	{
		if( e.should_be_reflected_in_ui &&
		    m_actor_damage_stand_map.ContainsKey( e.owner ) )
		{
			m_actor_damage_stand_map[ e.owner ].display_event( ref e );
		}
	}
	#endregion

	/// <summary>
	/// Only the stand whose actor is currently hovered is prioritized and all others are cleared;
	/// with no hovered actor every stand is unprioritized.
	/// </summary>
	private void Update()
	{
		if( m_dirty )
		{
			foreach( KeyValuePair< Actor, UI_Actor_Stand > ui in m_actor_ui_map )
			{
				ui.Value.set_prioritized( ui.Key == m_actor_for_hover );
			}

			m_dirty = false;
		}
	}

	private void OnDestroy()
	{
		// The listener key matches the one used to register in initialize.
		Event_System.GS().unregister_listener( this, COMBAT_PATH_UI_LISTENER );
	}
	
	/// <summary>
	/// Here the bars are only reset, not filled, and stands are made for the full get_actor_list,
	/// whereas reset_planning_ui fills the bars from get_active_actor_list.
	/// </summary>
	private void create_planning_ui()
	{
		m_ally_character_bar.reset();
		m_ally_complete_character_bar.reset();

		List< Actor > actors = Combat_Path.GS().get_actor_list();

		for( int i = 0; i < actors.Count; ++i )
		{
			create_ui_for_actor( actors[ i ] );
		}
	}

	/// <summary>
	/// A player-team actor raises the unplanned count as its stand is made, which keeps the
	/// planning status panel in step with spawns. The stand stays unparented and starts hidden when
	/// either this object or the interactive anchor is inactive, matching what set_visibility and
	/// set_interactive_visibility would have applied. The damage stand, in contrast, is parented
	/// under m_damage_stand_anchor.
	/// </summary>
	private void create_ui_for_actor( Actor actor )
	{
		UI_Actor_Stand new_stand = null;
		
		if( actor.get_team() == E_team.player )
		{
			m_planning_status_panel.increase_unplanned_actor_count();
			new_stand = Instantiate< UI_Actor_Stand >( m_ally_ui_actor_stand_prefab );
		}
		else
		{
			new_stand = Instantiate< UI_Actor_Stand >( m_enemy_ui_actor_stand_prefab );
		}
		
		new_stand.set_actor( actor );
		new_stand.set_prioritized( false );
		m_actor_ui_map[ actor ] = new_stand;

		if( !( gameObject.activeSelf && m_interactive_anchor.gameObject.activeSelf ) )
		{
			new_stand.gameObject.SetActive( false );
		}

		UI_Damage_Stand new_damage_stand = Instantiate< UI_Damage_Stand >( m_damage_stand_prefab );
		new_damage_stand.transform.SetParent( m_damage_stand_anchor, false );
		new_damage_stand.set_actor( actor );
		m_actor_damage_stand_map[ actor ] = new_damage_stand;
	}

	/// <summary>
	/// The stand leaves the map before mark_for_destruction, so Update and set_actor_ui_dirty no
	/// longer reach it. The damage stand stays mapped, so later healing, damage and resource events
	/// for this actor still display.
	/// </summary>
	private void destroy_actor_ui( Actor actor )
	{
		m_ally_character_bar.remove_actor( actor );
		if( m_actor_ui_map.ContainsKey( actor ) )
		{
			UI_Actor_Stand stand = m_actor_ui_map[ actor ];
			m_actor_ui_map.Remove( actor );
			stand.mark_for_destruction();
		}
	}
}
