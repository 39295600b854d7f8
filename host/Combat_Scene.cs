// The Unity player's part: the combat scene of the combat paths ("cp_..." scenes; the title loads cp_0_intro's beside it).
// The objects the combat code finds or has serialized into it, with blank art; the level itself comes from its Combat_Path_Data.
using System;
using System.Collections.Generic;
using System.Reflection;
using N_combat_path;
using N_game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	// The objectives of the combat achievements, in the order of Game_Achievements.E_Combat_Event (ECE_Backstab first).
	static readonly string[] C_ACHIEVEMENT_OBJECTIVES = { "backstab", "destroy_barrels", "steam_damage", "kill_ally", "brasidas_challenge",
	  "diona_challenge", "nephele_challenge", "scylax_challenge", "bounce_chain" };

	// The combat objects, beside the scene's cameras (Isometric_Camera on cameras/main_camera).
	static void build_combat(GameObject cameras)
	{
		List<GameObject> roots = new List<GameObject>();
		GameObject camera = node("combat_camera", null, typeof(Combat_Camera));
		// One camera-mode record per Combat_Camera.E_Camera_Mode value below ECM_COUNT, and record
		// i describes mode i. With an ECM_COUNT of 3, for example, modes 0, 1 and 2 each get
		// default easing parameters and a follow speed of 5.
		object[][] modes = new object[(int)Combat_Camera.E_Camera_Mode.ECM_COUNT][];
		for (int mode = 0; mode < modes.Length; mode++)
			modes[mode] = new object[] { "mode", (Combat_Camera.E_Camera_Mode)mode, "easing_parameters", new Isometric_Camera.Easing_Parameters(), "follow_speed", 5f };
		// GetComponentInChildren searches the cameras object and its children, so the
		// Isometric_Camera may sit anywhere under it. The zoom factors 4, 7 and 12 keep the
		// default between the minimum and the maximum.
		fill(camera.GetComponent<Combat_Camera>(), "m_iso_camera", cameras.GetComponentInChildren<Isometric_Camera>(), "m_min_zoom_factor", 4f,
		  "m_default_zoom_factor", 7f, "m_max_zoom_factor", 12f, "m_camera_mode_definitions", records(typeof(Combat_Camera), "Camera_Mode_Definition", modes));
		// Each top-level object is gathered in roots and switched on together by the last loop,
		// after every fill call below has run.
		roots.Add(camera);
		roots.Add(node("sequence_controller", null, typeof(Sequence_Controller)));

		// One GameObject carries the level's controllers, so the controller fields of Combat_Path
		// filled below point at sibling components on this same object.
		GameObject level = node("combat_path", null, typeof(Combat_Path), typeof(Combat_Path_Event_Listener), typeof(Buff_Controller), typeof(Gadget_Controller),
		  typeof(Platform_Controller), typeof(Objective_Controller), typeof(Base_Level), typeof(Tile_Cap_Controller), typeof(Effects_Controller), typeof(Particle_Controller));
		// This single Light is handed to both Base_Level and Effects_Controller, so both work on
		// the same scene light.
		Light light = node("light", level, typeof(Light)).GetComponent<Light>();
		GameObject mesh = node("level_mesh", level, typeof(Block_Mesh_Renderer));
		fill(mesh.GetComponent<Block_Mesh_Renderer>(), "m_default_material", new Material(), "m_occluding_material", new Material());
		fill(level.GetComponent<Base_Level>(), "m_scene_light", light, "m_mesh_renderer", mesh.GetComponent<Block_Mesh_Renderer>(),
		  "m_doodad_controller", node("doodads", level, typeof(Doodad_Controller)).GetComponent<Doodad_Controller>());
		fill(level.GetComponent<Buff_Controller>(), "m_buff_root", node("buffs", level).transform);
		// The planning gadget is built with no parent and becomes a prefab, while the gadgets node
		// under the level is where instances are anchored.
		fill(level.GetComponent<Gadget_Controller>(), "m_planning_gadget_prefab", prefab(node("planning_gadget", null)), "m_anchor", node("gadgets", level).transform);
		// One tile cap prefab per E_Block_Surface_Type value below EBST_COUNT, indexed by the
		// surface's integer value, so caps[i] is the cap for surface i.
		Tile_Cap[] caps = new Tile_Cap[(int)Block_Mesh_Level.E_Block_Surface_Type.EBST_COUNT];
		for (int index = 0; index < caps.Length; index++) caps[index] = tile_cap((Block_Mesh_Level.E_Block_Surface_Type)index);
		fill(level.GetComponent<Tile_Cap_Controller>(), "m_tile_cap_prefabs", caps, "m_collider_anchor", node("tile_caps", level).transform);
		// The EDITOR_ renderer arrays are given empty, zero-length arrays rather than being left
		// unset.
		fill(level.GetComponent<Effects_Controller>(), "m_scene_light", light, "m_source_actor_material", new Material(), "m_target_actors_material", new Material(),
		  "m_others_material", new Material(), "EDITOR_target_renderers", new SpriteRenderer[0], "EDITOR_other_renderers", new SpriteRenderer[0]);
		// Enum.GetValues lists every E_Particle_Type value, and each prefab is named after its
		// value's ToString(). particle_prefab compares that exact name to pick the hit types that
		// follow a target.
		List<Particle_Controller.Particle_Entry> particles = new List<Particle_Controller.Particle_Entry>();
		foreach (E_Particle_Type type in Enum.GetValues(typeof(E_Particle_Type)))
			particles.Add(new Particle_Controller.Particle_Entry { type = type, prefab = particle_prefab(type.ToString()) });
		fill(level.GetComponent<Particle_Controller>(), "m_particle_anchor", node("particles", level).transform, "m_particle_entries", particles);
		// Event i is paired with objective i of C_ACHIEVEMENT_OBJECTIVES by casting the index. For
		// example, index 1 gives the event whose value is 1 and the "destroy_barrels" objective,
		// so the enum's first values must keep the array's order.
		Game_Achievements.E_Combat_Event[] achievement_events = new Game_Achievements.E_Combat_Event[C_ACHIEVEMENT_OBJECTIVES.Length];
		for (int index = 0; index < achievement_events.Length; index++) achievement_events[index] = (Game_Achievements.E_Combat_Event)index;
		// The intro sequence and each objective come from Resources by path, with each objective
		// at "Objectives/" plus its name, such as "Objectives/backstab".
		fill(level.GetComponent<Combat_Path>(), "m_combat_fate_prefab", fate_prefab(), "m_waypoint_prefab", waypoint_prefab(),
		  "m_exit_prefab", prefab(node("exit", null)), "m_buff_controller", level.GetComponent<Buff_Controller>(), "m_gadget_controller", level.GetComponent<Gadget_Controller>(),
		  "m_platform_controller", level.GetComponent<Platform_Controller>(), "m_objective_controller", level.GetComponent<Objective_Controller>(),
		  "m_default_intro_sequence", Resources.Load<WellFired.USSequencer>("Sequences/default_intro"),
		  "m_soundFX_move", new AudioClip(), "m_achievement_events", achievement_events,
		  "m_achievement_objectives", Array.ConvertAll(C_ACHIEVEMENT_OBJECTIVES, name => Resources.Load<Objective_Data>("Objectives/" + name)));
		roots.Add(level);
		// The UI's camera is looked up by the path main_camera/camera, relative to the cameras
		// object passed in.
		roots.Add(combat_ui(cameras.transform.Find("main_camera/camera").GetComponent<Camera>()));
		// The debug menu and Orb_Clips are roots with no filled fields, so Orb_Clips's LateUpdate
		// runs for as long as the scene is loaded.
		roots.Add(node("debug_menu", null, typeof(Debug_Menu)));
		roots.Add(node("orb_clips", null, typeof(Orb_Clips)));
		roots.Add(load_screen(0f));
		// Activation comes last, once all references across the roots have been assigned.
		foreach (GameObject root in roots) root.SetActive(true);
	}

	// Combat_Path_UI and what it holds: the HUD, the menus, the turn banners and the prefabs of the per-actor stands and panels.
	static GameObject combat_ui(Camera camera)
	{
		// The canvas is sized 1920 by 1080, and battle_menu copies this size for its full-screen
		// click blocker.
		GameObject ui = node("combat_ui", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(Combat_Path_UI));
		((RectTransform)ui.transform).sizeDelta = new Vector2(1920f, 1080f);
		Combat_Path_UI combat_ui = ui.GetComponent<Combat_Path_UI>();
		// Conversations are anchored under cinematic and the tutorial directly under the canvas;
		// the HUD, stands, banners and planning panels go under interactive.
		GameObject cinematic = node("cinematic", ui);
		GameObject interactive = node("interactive", ui);

		// The top-left panel holds the ally bar and the pause button, and the bottom-right panel
		// holds the planned bar and the planning status.
		UI_Slide_Panel top_left = panel("top_left", interactive);
		UI_Character_Bar ally_bar = character_bar("ally_bar", top_left.gameObject, false);
		UI_Slide_Panel bottom_right = panel("bottom_right", interactive);
		// Passing true gives this bar the bottom-right corner, sequence highlighting and a cancel
		// button on each portrait.
		UI_Character_Bar complete_bar = character_bar("planned_bar", bottom_right.gameObject, true);
		GameObject status = node("planning_status", bottom_right.gameObject, typeof(UI_Planning_Status_Panel));
		UI_Slide_Panel confirm = panel("confirm", status);
		// The hover triggers sit on the status object itself, so moving over the nested confirm
		// panel also counts as hovering the status.
		trigger(status, EventTriggerType.PointerEnter, status.GetComponent<UI_Planning_Status_Panel>(), "on_hover_enter");
		trigger(status, EventTriggerType.PointerExit, status.GetComponent<UI_Planning_Status_Panel>(), "on_hover_exit");
		// The confirm label is a child of the confirm_plan button, which calls on_confirm on the
		// same status panel that the hover triggers target.
		fill(status.GetComponent<UI_Planning_Status_Panel>(), "m_confirm_button", confirm, "m_countdown_count", text("countdown", status), "m_countdown_label", label("left_to_plan", status, "left to plan"),
		  "m_confirm_label", label("label", button("confirm_plan", confirm.gameObject, status.GetComponent<UI_Planning_Status_Panel>(), "on_confirm"), "confirm plan"));
		UI_Slide_Panel rotate = panel("rotate", interactive);
		// Left maps to m_rotate_direction 0 and right maps to 1.
		foreach (string direction in new[] { "left", "right" })
		{
			GameObject rotate_button = button("rotate_" + direction, rotate.gameObject);
			rotate_button.AddComponent<UI_Rotate_Button>();
			fill(rotate_button.GetComponent<UI_Rotate_Button>(), "m_rotate_direction", direction == "left" ? 0 : 1);
			// A click calls on_press on the UI_Rotate_Button of the same object, which carries the
			// direction set above.
			rotate_button.GetComponent<Button>().onClick.add_persistent_listener(rotate_button.GetComponent<UI_Rotate_Button>(), "on_press");
		}
		button("pause", top_left.gameObject, combat_ui, "toggle_combat_menu");
		// The exit-view-map button forwards EXIT_VIEW_MAP through its
		// State_Machine_Event_Forwarder when clicked. It starts hidden, and Combat_Path_UI keeps
		// it in m_exit_view_map_button.
		GameObject exit_view_map = button("exit_view_map", interactive);
		forwarder(exit_view_map, E_Game_State_Event_Type.EXIT_VIEW_MAP);
		exit_view_map.GetComponent<Button>().onClick.add_persistent_listener(exit_view_map.GetComponent<State_Machine_Event_Forwarder>(), "forward_event");
		exit_view_map.SetActive(false);

		// One blank sprite per buff category below EBC_COUNT. Each is named after its category's
		// enum name and indexed by the category's integer value.
		Sprite[] status_icons = new Sprite[(int)Buff.E_Buff_Category.EBC_COUNT];
		for (int index = 0; index < status_icons.Length; index++) status_icons[index] = new Sprite { name = ((Buff.E_Buff_Category)index).ToString() };
		// Both actor stand prefabs come from actor_stand with no parent. Each of the three turn
		// banners forwards its own PRE_..._COMPLETE event when its slide-out ends.
		fill(combat_ui, "m_canvas", ui.GetComponent<Canvas>(), "m_canvas_scaler", ui.GetComponent<CanvasScaler>(), "m_camera", camera,
		  "m_ally_ui_actor_stand_prefab", prefab(actor_stand("ally_stand").gameObject).GetComponent<UI_Actor_Stand>(),
		  "m_enemy_ui_actor_stand_prefab", prefab(actor_stand("enemy_stand").gameObject).GetComponent<UI_Actor_Stand>(),
		  "m_damage_stand_anchor", node("damage_stands", interactive).transform, "m_damage_stand_prefab", damage_stand(),
		  "m_interactive_anchor", interactive.transform, "m_cinematic_anchor", cinematic.transform, "m_planning_anchor", node("planning", interactive).transform,
		  "m_top_left_panel", top_left, "m_bottom_right_panel", bottom_right, "m_ally_character_bar", ally_bar, "m_ally_complete_character_bar", complete_bar,
		  "m_action_detail_prefab", action_detail(), "m_action_detail_anchor", node("action_detail", interactive).transform,
		  "m_planning_status_panel", status.GetComponent<UI_Planning_Status_Panel>(),
		  "m_conversation_ui_prefab", conversation_ui(), "m_conversation_ui_anchor", node("conversation", cinematic).transform,
		  "m_tutorial_slide_prefab", tutorial_slide(), "m_tutorial_slide_anchor", node("tutorial", ui).transform,
		  "m_battle_menu", battle_menu(ui), "m_settings_menu", settings_menu(ui, combat_ui, "settings_ui_closed"), "m_exit_view_map_button", exit_view_map,
		  "m_customization_ui", skill_menu(ui),
		  "m_planning_banner", banner("player_turn_banner", interactive, E_Game_State_Event_Type.PRE_PLANNING_COMPLETE),
		  "m_execution_banner", banner("execution_banner", interactive, E_Game_State_Event_Type.PRE_EXECUTION_COMPLETE),
		  "m_enemy_turn_banner", banner("enemy_turn_banner", interactive, E_Game_State_Event_Type.PRE_ENEMY_TURN_COMPLETE),
		  "m_rotate_menu_panel", rotate, "m_status_icon_sprites", status_icons);
		return ui;
	}

	// The pre-battle, pause, victory and defeat menu: a banner that slides out first, then up to four buttons; objectives and experience on the banner.
	static UI_Battle_Menu battle_menu(GameObject parent)
	{
		// The menu's Animator is also the one filled into m_skills_button_animator.
		GameObject go = node("battle_menu", parent, typeof(UI_Battle_Menu), typeof(Animator));
		UI_Battle_Menu menu = go.GetComponent<UI_Battle_Menu>();
		GameObject mask = node("mask", go, typeof(Mask));
		GameObject blocker = node("blocker", go, typeof(Mask), typeof(Image), typeof(Button));
		Image blocker_image = blocker.GetComponent<Image>();
		// The parent must have a RectTransform; combat_ui passes the 1920 by 1080 canvas, so the
		// blocker covers it.
		blocker_image.rectTransform.sizeDelta = ((RectTransform)parent.transform).sizeDelta; // the whole screen
		// The blocker is black at half alpha and starts disabled; a click on it calls
		// on_blocker_click.
		blocker_image.color = new Color(0f, 0f, 0f, 0.5f);
		blocker_image.enabled = false;
		blocker.GetComponent<Button>().onClick.add_persistent_listener(menu, "on_blocker_click");
		UI_Slide_Panel banner = panel("banner", go);
		UI_Slide_Panel buttons = panel("buttons", go, typeof(Menu_Button_Clips));
		// The two dependency lists link the panels in opposite directions: the buttons list the
		// banner for sliding out, and the banner lists the buttons for sliding in.
		fill(buttons, "m_slide_out_dependencies", new List<UI_Slide_Panel> { banner });
		fill(banner, "m_slide_in_dependencies", new List<UI_Slide_Panel> { buttons });
		// There are four button slots, enough for the longest definition list (pause, four
		// entries). Button i calls on_button_i, and all start hidden until Menu_Button_Clips shows
		// them.
		Text[] labels = new Text[4];
		Button[] button_list = new Button[4];
		for (int index = 0; index < 4; index++)
		{
			GameObject menu_button = button("button_" + index, buttons.gameObject, menu, "on_button_" + index);
			labels[index] = text("label", menu_button);
			button_list[index] = menu_button.GetComponent<Button>();
			menu_button.SetActive(false);
		}
		// Index 0 is main, 1 is bonus and 2 is hard, and the icons array and the message array
		// share this order.
		UI_Objective_Icon[] icons = new UI_Objective_Icon[3];
		UI_Objective_Message_Panel[] messages = new UI_Objective_Message_Panel[3];
		string[] kinds = { "main", "bonus", "hard" };
		for (int index = 0; index < 3; index++)
		{
			GameObject icon = node(kinds[index] + "_icon", banner.gameObject, typeof(UI_Objective_Icon));
			fill(icon.GetComponent<UI_Objective_Icon>(), "m_highlight", image("highlight", icon, 1f), "m_icon", image("filled", icon, 1f), "m_soundFX_objective_complete", new AudioClip());
			icons[index] = icon.GetComponent<UI_Objective_Icon>();
			UI_Slide_Panel message = panel(kinds[index] + "_objective", banner.gameObject, typeof(UI_Objective_Message_Panel));
			fill(message.GetComponent<UI_Objective_Message_Panel>(), "m_panel", message, "m_message_text", text("text", message.gameObject));
			messages[index] = message.GetComponent<UI_Objective_Message_Panel>();
		}
		UI_Experience_Panel experience = experience_panel(banner.gameObject);
		// The buttons panel fires revealed when its slide-out completes, so the objective
		// highlights and the experience animation start only once the menu is fully out.
		UnityEvent revealed = new UnityEvent();
		revealed.add_persistent_listener(menu, "turn_on_objective_highlights");
		revealed.add_persistent_listener(experience, "start_animation");
		fill(buttons, "m_on_slide_out_complete", new List<UnityEvent> { revealed });
		fill(menu, "m_banner_panel", banner, "m_button_panel", buttons, "m_banner", image("banner", banner.gameObject, 1f),
		  "m_mask", mask.GetComponent<Mask>(), "m_mask_image", image("image", mask, 0f),
		  "m_click_blocker", blocker.GetComponent<Mask>(), "m_click_blocker_image", blocker_image, "m_experience_panel", experience,
		  "m_button_labels", labels, "m_buttons", button_list, "m_icons", icons, "m_panels", messages, "m_skills_button_animator", go.GetComponent<Animator>(),
		  "m_pre_battle_banner_sprite", new Sprite(), "m_pause_banner_sprite", new Sprite(), "m_victory_banner_sprite", new Sprite(), "m_defeat_banner_sprite", new Sprite(),
		  "m_pre_battle_menu_button_definitions", menu_buttons(menu, "start", "on_start_battle", "customize", "on_customize", "view map", "on_view_map"),
		  "m_pause_menu_button_definitions", menu_buttons(menu, "options", "on_open_options", "travel back", "on_travel_back", "restart", "on_restart_level",
		    "quit to title", "on_quit_to_main_menu"),
		  "m_victory_menu_button_definitions", menu_buttons(menu, "play again", "on_play_again", "continue", "on_continue"),
		  "m_defeat_menu_button_definitions", menu_buttons(menu, "retry", "on_restart_level", "travel back", "on_travel_back"));
		return menu;
	}

	// Menu_Button_Definition[]: label, UI_Battle_Menu method, label, method... Travel back is left out where no hub precedes: the first fight
	// (no points won yet) and the first combat path.
	static Array menu_buttons(UI_Battle_Menu menu, params string[] labels_and_methods)
	{
		// The arguments are read in pairs, so the definition count is half their length. The
		// pre-battle list's six strings give three buttons and the pause list's eight give four;
		// integer division drops any unpaired trailing label.
		object[][] definitions = new object[labels_and_methods.Length / 2][];
		for (int index = 0; index < definitions.Length; index++)
		{
			UnityEvent action = new UnityEvent();
			action.add_persistent_listener(menu, labels_and_methods[2 * index + 1]);
			// The method name, not the label, decides the flag, and it sets both disabling flags
			// together. In the defeat menu, for example, retry gets false for both and travel back
			// gets true for both.
			bool travel = labels_and_methods[2 * index + 1] == "on_travel_back";
			definitions[index] = new object[] { "label", labels_and_methods[2 * index], "action", action,
			  "is_disabled_for_first_fight", travel, "is_disabled_on_first_combat_path", travel };
		}
		return records(typeof(UI_Battle_Menu), "Menu_Button_Definition", definitions);
	}

	// A turn banner: its slide-out clip ends by forwarding its event to the game state machine; the panel then slides back in.
	static UI_Slide_Panel banner(string name, GameObject parent, E_Game_State_Event_Type completes)
	{
		// The banner text comes from its name: "player_turn_banner" reads "player turn" and
		// "execution_banner" reads "execution".
		UI_Slide_Panel banner = panel(name, parent);
		forwarder(banner.gameObject, completes);
		label("text", banner.gameObject, name.Replace("_banner", "").Replace('_', ' '));
		// The completion listener calls slide_in on the same panel, so each banner slides back in
		// right after its slide-out ends.
		UnityEvent slid_out = new UnityEvent();
		slid_out.add_persistent_listener(banner, "slide_in");
		fill(banner, "m_slide_in_anim_id", "banner_slide_in", "m_slide_out_anim_id", "banner_slide_out", "m_on_slide_out_complete", new List<UnityEvent> { slid_out });
		return banner;
	}

	/// <summary>
	/// The forwarder is added to the given object and stores the single event it forwards; a button
	/// or a clip on that object then calls forward_event.
	/// </summary>
	static void forwarder(GameObject go, E_Game_State_Event_Type forwarded)
	{
		fill(go.AddComponent<State_Machine_Event_Forwarder>(), "m_event_to_forward", forwarded);
	}

	// A bar of actor portraits (prefab instanced per actor); the planned bar's portraits have a cancel button shown on hover.
	static UI_Character_Bar character_bar(string name, GameObject parent, bool with_cancel)
	{
		GameObject bar = node(name, parent, typeof(UI_Character_Bar));
		// The portrait is built with no parent and turned into the bar's prefab, so every instance
		// carries these click and hover bindings.
		GameObject portrait = node("portrait", null, typeof(UI_Character_Bar_Portrait), typeof(CanvasGroup), typeof(Button));
		portrait.GetComponent<CanvasGroup>().ignoreParentGroups = true; // the bar nests each portrait under the one before it
		UI_Character_Bar_Portrait portrait_ui = portrait.GetComponent<UI_Character_Bar_Portrait>();
		portrait.GetComponent<Button>().onClick.add_persistent_listener(portrait_ui, "on_press");
		trigger(portrait, EventTriggerType.PointerEnter, portrait_ui, "on_hover_enter");
		trigger(portrait, EventTriggerType.PointerExit, portrait_ui, "on_hover_exit");
		// The ally bar passes false, so its portraits get no cancel panel and m_cancel_button is
		// filled with null.
		UI_Slide_Panel cancel = null;
		if (with_cancel)
		{
			cancel = panel("cancel", portrait);
			button("cancel", cancel.gameObject, portrait_ui, "on_cancel");
		}
		fill(portrait_ui, "m_slide_panel", add_panel(portrait), "m_portrait", image("image", portrait, 1f), "m_highlight", image("highlight", portrait, 1f),
		  "m_canvas_group", portrait.GetComponent<CanvasGroup>(), "m_cancel_button", cancel);
		// Both bars are interactive and use their own transform as the root their portraits are
		// placed under.
		fill(bar.GetComponent<UI_Character_Bar>(), "m_corner", with_cancel ? UI_Character_Bar.E_Corner.EC_Bottom_Right : UI_Character_Bar.E_Corner.EC_Top_Left,
		  "m_is_interactive", true, "m_highlight_behavior", with_cancel ? UI_Character_Bar.E_Highlight_Behavior.EHB_Highlight_Sequence : UI_Character_Bar.E_Highlight_Behavior.EHB_Highlight_Individual,
		  "m_character_root", bar.transform, "m_portrait_prefab", prefab(portrait).GetComponent<UI_Character_Bar_Portrait>());
		return bar.GetComponent<UI_Character_Bar>();
	}

	// The stand over an actor (hit points, status icons, facing, info) and, in ui mode, in the action detail.
	static UI_Actor_Stand actor_stand(string name, GameObject parent = null)
	{
		// The parent defaults to null for the stand prefabs; action_detail passes a parent to
		// embed stands inside its panels.
		GameObject go = node(name, parent, typeof(UI_Actor_Stand));
		GameObject healthbar = node("healthbar", go, typeof(UI_Healthbar));
		fill(healthbar.GetComponent<UI_Healthbar>(), "m_health_label", text("hit_points", healthbar), "m_color_mask", node("bar", healthbar, typeof(Mask)).GetComponent<Mask>());
		GameObject visuals = node("visuals", go);
		GameObject status = node("status", visuals, typeof(UI_Status_Panel));
		GameObject icons = node("icons", status);
		fill(status.GetComponent<UI_Status_Panel>(), "m_root_object", icons, "m_reference_element", image("icon", icons, 1f).gameObject);
		GameObject facing = node("facing", visuals, typeof(UI_Facing_Indicator));
		// The order none, top, bottom matches the three facing fields filled below, and every bar
		// starts hidden.
		GameObject[] bars = { image("none", facing, 1f).gameObject, image("top", facing, 1f).gameObject, image("bottom", facing, 1f).gameObject };
		foreach (GameObject bar in bars) bar.SetActive(false);
		fill(facing.GetComponent<UI_Facing_Indicator>(), "m_no_facing_bar", bars[0], "m_top_facing_bar", bars[1], "m_bottom_facing_bar", bars[2]);
		GameObject info = node("info", go, typeof(UI_Info_Panel));
		GameObject damage = node("damage", info);
		GameObject armor = node("armor", info);
		fill(info.GetComponent<UI_Info_Panel>(), "m_damage_anchor", damage, "m_damage_info", text("text", damage), "m_armor_anchor", armor, "m_armor_info", text("text", armor));
		fill(go.GetComponent<UI_Actor_Stand>(), "m_healthbar", healthbar.GetComponent<UI_Healthbar>(), "m_health_panel", node("health", visuals), "m_status_panel", status.GetComponent<UI_Status_Panel>(),
		  "m_facing_indicator", facing.GetComponent<UI_Facing_Indicator>(), "m_visuals_anchor", visuals, "m_info_panel", info.GetComponent<UI_Info_Panel>());
		return go.GetComponent<UI_Actor_Stand>();
	}

	static UI_Damage_Stand damage_stand()
	{
		GameObject callout = node("callout", null, typeof(UI_Damage_Callout));
		UI_Damage_Callout callout_ui = callout.GetComponent<UI_Damage_Callout>();
		// The lifetime is the integer 1500, and every colour below is plain white.
		fill(callout_ui, "m_value_label", text("value", callout), "m_type_label", text("type", callout), "m_lifetime", 1500);
		// Each colour field name is built from its kind, so "fall", for example, fills
		// m_damage_fall_color.
		foreach (string kind in new[] { "physical", "piercing", "magic", "ethereal", "fall", "collision", "bounce" }) fill(callout_ui, "m_damage_" + kind + "_color", Color.white);
		fill(callout_ui, "m_backstab_color", Color.white, "m_healing_color", Color.white, "m_resource_color", Color.white);
		GameObject go = node("damage_stand", null, typeof(RectTransform), typeof(UI_Damage_Stand));
		// The callout prefab is held by the damage stand prefab, and callouts are anchored at the
		// stand's own transform.
		fill(go.GetComponent<UI_Damage_Stand>(), "m_callout_anchor", go.transform, "m_callout_prefab", prefab(callout).GetComponent<UI_Damage_Callout>());
		return prefab(go).GetComponent<UI_Damage_Stand>();
	}

	// The planning panel of the selected actor: its abilities, their description and the preview of the planned action on its target.
	static UI_Action_Detail action_detail()
	{
		GameObject go = node("action_detail", null, typeof(UI_Action_Detail));
		UI_Action_Detail detail = go.GetComponent<UI_Action_Detail>();
		UI_Slide_Panel main = panel("main", go);
		GameObject source = node("source", main.gameObject);
		GameObject resource = node("resource", source);
		GameObject picker = node("abilities", main.gameObject, typeof(UI_Ability_Picker));
		// There are seven ability slots, each hidden until it is used; the picker gets all seven
		// in index order.
		UI_Ability_Button[] abilities = new UI_Ability_Button[7];
		for (int index = 0; index < abilities.Length; index++)
		{
			GameObject ability = node("ability_" + index, picker, typeof(UI_Ability_Button), typeof(EventTrigger));
			UI_Ability_Button ability_button = ability.GetComponent<UI_Ability_Button>();
			// Each ability button gets its own EventTrigger for click and hover, and that trigger
			// is also passed as m_event_trigger.
			trigger(ability, EventTriggerType.PointerClick, ability_button, "on_click");
			trigger(ability, EventTriggerType.PointerEnter, ability_button, "on_hover_enter");
			trigger(ability, EventTriggerType.PointerExit, ability_button, "on_hover_exit");
			GameObject counter = node("counter", ability, typeof(UI_Ability_Button_Resource_Counter));
			fill(counter.GetComponent<UI_Ability_Button_Resource_Counter>(), "m_text", text("text", counter));
			fill(ability_button, "m_ability_image", image("image", ability, 1f), "m_disabled_filter_image", image("disabled", ability, 1f), "m_is_selected_highlight", image("selected", ability, 1f),
			  "m_is_passive_ability_highlight", image("passive", ability, 1f), "m_event_trigger", ability.GetComponent<EventTrigger>(),
			  "m_resource_counter", counter.GetComponent<UI_Ability_Button_Resource_Counter>());
			abilities[index] = ability_button;
			ability.SetActive(false);
		}
		fill(picker.GetComponent<UI_Ability_Picker>(), "m_ability_buttons", abilities);
		GameObject ability_panel = node("ability", main.gameObject);
		GameObject description = node("description", main.gameObject);
		GameObject matchup = node("matchup", main.gameObject);
		button("cancel", main.gameObject, detail, "on_cancel_click");
		// The target panel has separate roots for one, two and three targets plus a many-targets
		// image. Each default-position array is sized to its own sprite count and holds zero
		// vectors.
		UI_Slide_Panel target = panel("target", go);
		GameObject single = node("one_target", target.gameObject);
		GameObject two = node("two_targets", target.gameObject);
		GameObject three = node("three_targets", target.gameObject);
		// The targeted confirm button lives in this panel. The untargeted one is a separate panel,
		// created inline in the fill below.
		UI_Slide_Panel confirm = panel("confirm", go);
		button("confirm", confirm.gameObject, detail, "on_confirm_click");
		fill(detail, "m_left_sprite", image("sprite", main.gameObject, 1f), "m_left_name", text("name", main.gameObject), "m_left_actor_stand", actor_stand("stand", main.gameObject),
		  "m_ability_picker", picker.GetComponent<UI_Ability_Picker>(), "m_source_actor_description_panel", source, "m_ability_description_panel", ability_panel,
		  "m_description_panel", description, "m_matchup_panel", matchup, "m_name_label", text("name", source), "m_current_health_label", text("hit_points", source),
		  "m_max_health_label", text("max_hit_points", source), "m_defense_label", text("defense", source), "m_resource_root", resource,
		  "m_resource_label", text("name", resource), "m_current_resource_label", text("amount", resource), "m_max_resource_label", text("max", resource),
		  "m_ability_panel_ability_name", text("name", ability_panel), "m_ability_description_damage_health", text("amount", ability_panel),
		  "m_ability_description_damage_health_label", text("amount_label", ability_panel),
		  "m_status_modifier_sprites", images(ability_panel, "status", 2), "m_status_modifier_labels", texts(ability_panel, "status_label", 2),
		  "m_ability_panel_ability_description", text("text", description), "m_positive_effect_sprite", new Sprite(), "m_neutral_effect_sprite", new Sprite(),
		  "m_ability_description_armor_matchup_sprite", image("sprite", matchup, 1f), "m_ability_description_armor_matchup", text("text", matchup),
		  "m_action_modifier_sprites", images(matchup, "modifier", 4), "m_action_modifier_labels", texts(matchup, "modifier_label", 4),
		  "m_right_name", text("name", target.gameObject), "m_soundFX_target", new AudioClip(), "m_target_instruction", text("instruction", target.gameObject),
		  "m_single_target_root", single, "m_single_target_sprite", image("sprite", single, 1f), "m_single_target_actor_stand", actor_stand("stand", single),
		  "m_two_targets_root", two, "m_two_targets_sprites", images(two, "sprite", 2), "m_two_targets_sprites_default_positions", new Vector3[2],
		  "m_three_targets_root", three, "m_three_targets_sprites", images(three, "sprite", 3), "m_three_targets_sprites_default_positions", new Vector3[3],
		  "m_many_targets_image", image("many_targets", target.gameObject, 1f), "m_main_slide_panel", main, "m_confirm_untargeted_button", panel("confirm_untargeted", go),
		  "m_target_slide_panel", target, "m_confirm_targeted_button", confirm);
		return prefab(go).GetComponent<UI_Action_Detail>();
	}

	// A tile cap prefab: its highlight renderers and the collider a click on the tile reaches (Tile_Hover_Helper through an EventTrigger).
	static Tile_Cap tile_cap(Block_Mesh_Level.E_Block_Surface_Type surface)
	{
		// Each cap is named after its surface type's enum name, such as "tile_cap_" followed by
		// that name.
		GameObject go = node("tile_cap_" + surface, null, typeof(Tile_Cap));
		GameObject collider = node("collider", go, typeof(Collider), typeof(Tile_Hover_Helper), typeof(EventTrigger));
		// The click collider starts disabled, as do the three highlight renderers made by
		// highlight.
		collider.GetComponent<Collider>().enabled = false;
		// Click, drag and drag-end on the collider all go to the same Tile_Hover_Helper on that
		// object.
		trigger(collider, EventTriggerType.PointerClick, collider.GetComponent<Tile_Hover_Helper>(), "touch_click");
		trigger(collider, EventTriggerType.Drag, collider.GetComponent<Tile_Hover_Helper>(), "touch_drag");
		trigger(collider, EventTriggerType.EndDrag, collider.GetComponent<Tile_Hover_Helper>(), "touch_drag_end");
		fill(go.GetComponent<Tile_Cap>(), "m_target_renderer", highlight("target", go), "m_ally_movement_renderer", highlight("ally_movement", go),
		  "m_enemy_movement_renderer", highlight("enemy_movement", go), "m_collider", collider.GetComponent<Collider>());
		return prefab(go).GetComponent<Tile_Cap>();
	}

	static MeshRenderer highlight(string name, GameObject tile_cap)
	{
		// Each highlight is a child MeshRenderer that starts disabled.
		MeshRenderer renderer = node(name, tile_cap, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		renderer.enabled = false;
		return renderer;
	}

	// The waypoint: two rings whose alpha its animator cycles, the second one starting half a cycle late.
	static GameObject waypoint_prefab()
	{
		GameObject go = node("waypoint", null, typeof(Waypoint_Animator));
		GameObject[] rings = { node("ring_0", go, typeof(MeshRenderer)), node("ring_1", go, typeof(MeshRenderer)) };
		// Only ring_1 starts inactive. The animator gets m_delay 0.5 with an interval of 1000 ms.
		rings[1].SetActive(false);
		fill(go.GetComponent<Waypoint_Animator>(), "m_animation_interval_ms", 1000, "m_delay", 0.5f, "m_highlights", rings);
		return prefab(go);
	}

	// The combat fate (planning) with its view and the reposition path visualizer it shows moves with.
	static Combat_Fate fate_prefab()
	{
		GameObject visualizer = node("reposition_path", null, typeof(Reposition_Path_Visualizer), typeof(MeshFilter), typeof(MeshRenderer));
		// The same linear curve, rising from 0 at 0 to 1 at 1, serves as both the translate curve
		// and the alpha curve.
		AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		fill(visualizer.GetComponent<Reposition_Path_Visualizer>(), "m_mesh_filter", visualizer.GetComponent<MeshFilter>(), "m_renderer", visualizer.GetComponent<MeshRenderer>(),
		  "m_translate_curve", curve, "m_alpha_curve", curve);
		// The Combat_Fate_View anchors the path visualizers it creates at the fate's own
		// transform.
		GameObject go = node("combat_fate", null, typeof(Combat_Fate), typeof(Combat_Fate_View));
		fill(go.GetComponent<Combat_Fate_View>(), "m_reposition_path_visualizer_prefab", prefab(visualizer).GetComponent<Reposition_Path_Visualizer>(),
		  "m_reposition_path_visualizer_anchor", go.transform);
		return prefab(go).GetComponent<Combat_Fate>();
	}

	// The particle of a type: a short clip, its sprite and a particle system; it is also the model (Actor_Model with a collider) an actor
	// takes when it dies. The hits that land only on a damaged actor follow it, their system's texture facing the actor's way (the other
	// types are also spawned on a tile, with no actor).
	static Particle particle_prefab(string type)
	{
		GameObject go = node(type, null, typeof(Particle), typeof(Animation), typeof(Actor_Model), typeof(SpriteRenderer));
		// Each particle's clip is 0.5 s long, and magic_flash keys its curves and events inside
		// that span.
		go.GetComponent<Animation>().clip = new AnimationClip { length = 0.5f };
		node("collider", go, typeof(Collider));
		GameObject system = node("system", go, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
		// The test compares enum names as strings, so only these three hit types follow a target
		// and get a texture swapper.
		bool follows = type == "EPT_Hit_Normal" || type == "EPT_Hit_Pierced" || type == "EPT_Hit_Ethereal";
		List<Particle_Facing_Texture_Swapper> swappers = new List<Particle_Facing_Texture_Swapper>();
		// For every other type the swapper list stays empty.
		if (follows)
		{
			swappers.Add(system.AddComponent<Particle_Facing_Texture_Swapper>());
			fill(swappers[0], "m_left_facing_texture", new Texture2D(), "m_right_facing_texture", new Texture2D());
		}
		fill(go.GetComponent<Particle>(), "m_animation", go.GetComponent<Animation>(), "m_sprite_renderer", go.GetComponent<SpriteRenderer>(), "m_renderers", new List<Renderer>(),
		  "m_texture_swappers", swappers, "m_should_follow_target", follows);
		// Only EPT_Hit_Magic gets the light and colour flash.
		if (type == "EPT_Hit_Magic") magic_flash(go, system.GetComponent<ParticleSystem>());
		return prefab(go).GetComponent<Particle>();
	}

	// The magic hit's clip also dims the scene light and turns its targets blue and back (Effects_Controller_Animation_Helper's fields,
	// keyed off before it ends), and emits its system from 0.1 to 0.4 s (Particle_Emission_Anim_Event).
	static void magic_flash(GameObject go, ParticleSystem system)
	{
		// The helper's targets are a scene light intensity of 0.4 and a blue replace colour.
		Effects_Controller_Animation_Helper helper = go.AddComponent<Effects_Controller_Animation_Helper>();
		fill(helper, "m_target_scene_light_intensity", 0.4f, "m_target_actors_replace_color", new Color(0.3f, 0.5f, 1f, 1f));
		fill(go.AddComponent<Particle_Emission_Anim_Event>(), "m_particle_systems",
		  records(typeof(Particle_Emission_Anim_Event), "Particle_System_List", new object[] { "particle_systems", new[] { system } }));
		AnimationClip clip = go.GetComponent<Animation>().clip;
		// The on curve holds 1 until 0.45 s and drops to 0 at 0.5 s, so both is-animating flags
		// turn off by the clip's end. The pulse curve rises from 0 to a peak of 1 at 0.2 s, is
		// back to 0 at 0.4 s and stays there.
		AnimationCurve on = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.45f, 1f), new Keyframe(0.5f, 0f));
		AnimationCurve pulse = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(0.4f, 0f), new Keyframe(0.5f, 0f));
		// The two is_animating flags get the on curve, and the two blend values get the pulse
		// curve.
		foreach (string field in new[] { "scene_light_intensity", "target_actors_color" }) clip.SetCurve("", typeof(Effects_Controller_Animation_Helper), "m_is_animating_" + field, on);
		foreach (string field in new[] { "m_normalized_scene_light_intensity", "m_target_actors_replace_factor" }) clip.SetCurve("", typeof(Effects_Controller_Animation_Helper), field, pulse);
		// Emission starts at 0.1 s and stops at 0.4 s, inside the 0.5 s clip.
		clip.AddEvent(new AnimationEvent { functionName = "emit", time = 0.1f });
		clip.AddEvent(new AnimationEvent { functionName = "stop_emit", time = 0.4f });
	}

	// The animator controller of Scylax's orbs: its OUTRO clip ends with the event OUTRO_COMPLETE (their Anim_Event_Forwarder passes it on);
	// the other triggers play clips without events.
	class Orb_Clips : MonoBehaviour
	{
		/// <summary>
		/// OUTRO_COMPLETE is sent this many seconds after the OUTRO trigger is seen.
		/// </summary>
		const float C_CLIP_SECONDS = 0.25f;
		/// <summary>
		/// This maps each forwarder to the Time.time at which its outro counts as finished.
		/// </summary>
		readonly Dictionary<Anim_Event_Forwarder, float> m_outro_ends = new Dictionary<Anim_Event_Forwarder, float>();

		void LateUpdate()
		{
			// Every Anim_Event_Forwarder in the scene is scanned each frame. The OUTRO check must
			// come before the reset, or the trigger would be cleared before it is seen.
			foreach (Anim_Event_Forwarder forwarder in FindObjectsOfType(typeof(Anim_Event_Forwarder)))
			{
				Animator animator = forwarder.GetComponent<Animator>();
				// Setting OUTRO again before the end time replaces the entry, which pushes the end
				// a further 0.25 s past the current time.
				if (animator.is_trigger_set("OUTRO")) m_outro_ends[forwarder] = Time.time + C_CLIP_SECONDS;
				// All four triggers are reset on each frame, so none stays pending.
				foreach (string trigger in new[] { "INTRO", "BLUE_INTRO", "BLUE", "OUTRO" }) animator.ResetTrigger(trigger);
			}
			// The loop runs over a copy because removing entries from a Dictionary while
			// enumerating it throws.
			foreach (KeyValuePair<Anim_Event_Forwarder, float> outro in new List<KeyValuePair<Anim_Event_Forwarder, float>>(m_outro_ends))
				if (outro.Key == null || Time.time >= outro.Value)
				{
					// A destroyed forwarder compares equal to null under Unity's comparison, so it
					// is dropped without a message.
					m_outro_ends.Remove(outro.Key);
					if (outro.Key != null) outro.Key.SendMessage("anim_string_event", "OUTRO_COMPLETE");
				}
		}
	}

	// An array of a nested [Serializable] type (private ones too), one field list (as fill takes) per element.
	static Array records(Type owner, string nested, params object[][] elements)
	{
		// Nested types are looked up by name, including non-public ones, and a typed array is
		// built so it can be assigned to a field of that array type.
		Type type = owner.GetNestedType(nested, BindingFlags.Public | BindingFlags.NonPublic);
		Array array = Array.CreateInstance(type, elements.Length);
		for (int index = 0; index < elements.Length; index++)
		{
			// Activator.CreateInstance needs a parameterless constructor, which structs always
			// have. fill then applies the name/value list for this element.
			object element = Activator.CreateInstance(type);
			fill(element, elements[index]);
			array.SetValue(element, index);
		}
		return array;
	}

	// The battle menu's button clips: "battle_menu_buttons_slide_out_N" shows its last N buttons, "..._slide_in_N" ends with none shown.
	class Menu_Button_Clips : MonoBehaviour
	{
		/// <summary>
		/// LateUpdate runs after the Animator has updated this frame, so the active flags set here
		/// follow the state the animator is in now.
		/// </summary>
		void LateUpdate()
		{
			// Only layer 0's current state is checked, by its short name hash, against each
			// slide_out_N and slide_in_N from 1 to the child count.
			int state = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash;
			for (int count = 1; count <= transform.childCount; count++)
			{
				bool sliding_out = state == Animator.StringToHash("battle_menu_buttons_slide_out_" + count);
				// During slide_out_N the last N children are active. With four buttons,
				// slide_out_2 shows children 2 and 3 and hides 0 and 1. During slide_in_N, all
				// children are hidden once the panel is no longer revealed, and left as they are
				// while it still is.
				if (!sliding_out && (state != Animator.StringToHash("battle_menu_buttons_slide_in_" + count) || GetComponent<UI_Slide_Panel>().is_revealed())) continue;
				for (int index = 0; index < transform.childCount; index++) transform.GetChild(index).gameObject.SetActive(sliding_out && index >= transform.childCount - count);
			}
		}
	}
}
