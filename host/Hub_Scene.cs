// The Unity player's part: the social hub scene that every hub of the game map names ("sh_hub"), with blank art.
// The objects the hub code finds or has serialized into it: Social_Hub and Social_Hub_UI with the hotspots, the menu buttons,
// the conversation UI, the tutorial slide, the story map, the geographic map, the skill menu and the settings menu; and a camera.
using System.Collections.Generic;
using N_game;
using N_social_hub;
using N_social_hub_ui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	// The story map's node graph: each combat path (cp) or social hub (sh) node and the nodes it leads to. The Stone of Lethe
	// (cp_6_7_artemis_dialogue) is a hub's node, as UI_Story_Map treats it, between the paths of its layer and the hub they reach.
	static readonly string[] s_story_map = {
		"cp_0_start_1_athens_agora sh1_athens_agora", "sh1_athens_agora cp_1_2_sparta cp_1_2_corinth cp_1_2_rhodes",
		"cp_1_2_sparta sh2_sparta", "cp_1_2_corinth sh2_corinth", "cp_1_2_rhodes sh2_rhodes",
		"sh2_sparta cp_2_3_isle_of_circe", "sh2_corinth cp_2_3_crete", "sh2_rhodes cp_2_3_athens_acropolis",
		"cp_2_3_isle_of_circe sh3_isle_of_circe", "cp_2_3_crete sh3_crete", "cp_2_3_athens_acropolis sh3_athens_acropolis",
		"sh3_isle_of_circe cp_3_4_oracle_at_delphi", "sh3_crete cp_3_4_egypt", "sh3_athens_acropolis cp_3_4_delphi_road",
		"cp_3_4_oracle_at_delphi sh4_oracle_at_delphi", "cp_3_4_egypt sh4_egypt", "cp_3_4_delphi_road sh4_oracle_at_delphi",
		"sh4_oracle_at_delphi cp_4_5_athens_agora", "sh4_egypt cp_4_5_warcamp", "cp_4_5_athens_agora sh5_athens_agora", "cp_4_5_warcamp sh5_warcamp",
		"sh5_athens_agora cp_5_6_thebes", "sh5_warcamp cp_5_6_atlantis", "cp_5_6_thebes sh6_thebes", "cp_5_6_atlantis sh6_atlantis",
		"sh6_thebes cp_6_7_hades", "sh6_atlantis cp_6_7_underworld", "cp_6_7_hades cp_6_7_artemis_dialogue", "cp_6_7_underworld cp_6_7_artemis_dialogue",
		"cp_6_7_artemis_dialogue sh7_hades",
		"sh7_hades cp_7_8_rhodes", "cp_7_8_rhodes sh8_rhodes", "sh8_rhodes cp_8_9_airship", "cp_8_9_airship sh9_airship", "sh9_airship"
	};

	/// <summary>
	/// Builds the hub scene's roots: a camera, the social_hub canvas that carries both Social_Hub
	/// and Social_Hub_UI, and a load screen. Every part is created and wired first, and the roots
	/// are switched on together in the last step.
	/// </summary>
	static void build_hub()
	{
		List<GameObject> roots = new List<GameObject> { node("camera", null, typeof(Camera)) };
		// The hub components sit on the canvas object itself, so the hotspots, menus and maps are
		// all its children; its 1920 by 1080 size is copied to the blocker below.
		GameObject hub = node("social_hub", null, typeof(RectTransform), typeof(Canvas), typeof(Social_Hub), typeof(Social_Hub_UI));
		((RectTransform)hub.transform).sizeDelta = new Vector2(1920f, 1080f);
		Social_Hub_UI hub_ui = hub.GetComponent<Social_Hub_UI>();
		// Each fill call pairs a field name with the value after it; here the hub gets a music
		// clip and an ambience clip, each with its own name.
		fill(hub.GetComponent<Social_Hub>(), "m_music_clip", new AudioClip { name = "hub_music" }, "m_ambient_clip", new AudioClip { name = "hub_ambience" });

		GameObject hotspots = node("hotspots", hub);
		Texture2D special_cursor = new Texture2D { name = "special_cursor" };
		// Both hotspots are built alike; only the name differs, and it reaches Clickable_Region as
		// its "name" property.
		foreach (string name in new[] { "elder", "stranger" })
		{
			GameObject hotspot = button(name, hotspots);
			// A white image gives the hotspot a graphic for pointer events to land on.
			hotspot.AddComponent<Image>().color = Color.white;
			Clickable_Region region = hotspot.AddComponent<Clickable_Region>();
			region.m_properties = new[] { new Generic_Property { m_attribute = "name", m_string_value = name } };
			Cursor_Controller cursor = hotspot.AddComponent<Cursor_Controller>();
			// The hotspots share the one special_cursor texture made above.
			cursor.special_cursor = special_cursor;
			// A click goes to the region's on_click; entering and leaving swap the cursor through
			// the Cursor_Controller on the same object.
			trigger(hotspot, EventTriggerType.PointerClick, region, "on_click");
			trigger(hotspot, EventTriggerType.PointerEnter, cursor, "make_cursor_special");
			trigger(hotspot, EventTriggerType.PointerExit, cursor, "make_cursor_default");
			// Must come after button(), since state_machine looks up the Button that button()
			// added.
			state_machine(hotspot);
			label("label", hotspot, "talk");
		}
		// Shown while a menu is open: a clear image over the whole screen, in front of the hotspots; the menu buttons, drawn after it, still switch menus.
		GameObject blocker = button("blocker", hub, hub_ui, "on_blocker_pressed");
		Image blocker_image = blocker.AddComponent<Image>();
		blocker_image.rectTransform.sizeDelta = ((RectTransform)hub.transform).sizeDelta;
		blocker_image.color = Color.clear;
		// Starts inactive and is handed to Social_Hub_UI as m_blocker.
		blocker.SetActive(false);
		GameObject menu = node("menu", hub);
		List<Button_State_Machine> buttons = new List<Button_State_Machine>();
		// The order fixes the indices: settings 0, story 1, party 2. Each handler name is built
		// from the button's name, e.g. "on_story_button_pressed".
		foreach (string name in new[] { "settings", "story", "party" })
			buttons.Add(state_machine(button(name, menu, hub_ui, "on_" + name + "_button_pressed")));
		// Index 1 is the story button, so the highlight is its child; it starts hidden.
		GameObject highlight = image("highlight", buttons[1].gameObject, 1f).gameObject;
		highlight.SetActive(false);
		Image fade = image("fade", hub, 0f);
		// Fade_Clips reads this Animator's triggers and colours this object's Image, so the image,
		// the Animator and Fade_Clips must share one object.
		fade.gameObject.AddComponent<Animator>();
		fade.gameObject.AddComponent<Fade_Clips>();

		// The conversation UI and the tutorial slide each get an empty anchor node under the hub.
		// The general tutorials come from the Resources asset "Tutorials/social_hub", and the
		// specific list starts empty. The skill menu gets the hub UI and the party handler's name,
		// while the settings menu gets no close arguments.
		fill(hub_ui, "m_conversation_ui_prefab", conversation_ui().gameObject, "m_conversation_ui_anchor", node("conversation", hub).transform,
		  "m_tutorial_slide_prefab", tutorial_slide(), "m_tutorial_slide_anchor", node("tutorial", hub).transform,
		  "m_general_tutorials", new List<Tutorial_Info> { Resources.Load<Tutorial_Info>("Tutorials/social_hub") }, "m_specific_tutorials", new List<Tutorial_Info>(),
		  "m_buttons", buttons, "m_story_map", story_map(hub), "m_story_map_button_highlight", highlight,
		  "m_customization_ui", skill_menu(hub, hub_ui, "on_party_button_pressed"), "m_settings_menu", settings_menu(hub), "m_blocker", blocker, "m_fade_animator", fade.GetComponent<Animator>());
		// Built under the hub, but not handed to Social_Hub_UI.
		geographic_map(hub);
		roots.Add(hub);
		// The load screen is a separate root, added after the hub.
		roots.Add(load_screen(1f));
		foreach (GameObject root in roots) root.SetActive(true);
	}

	/// <summary>
	/// Adds an Animator to the object and links it and the object's Button; GetComponent runs once
	/// here, so a Button added later is not linked. Returns the machine so callers can collect it.
	/// </summary>
	static Button_State_Machine state_machine(GameObject go)
	{
		Button_State_Machine state_machine = go.AddComponent<Button_State_Machine>();
		fill(state_machine, "animator", go.AddComponent<Animator>(), "button", go.GetComponent<Button>());
		return state_machine;
	}

	// The story map: its nodes (s_story_map) with their images, the connections between them, the node dialogue and the ally portraits.
	static UI_Story_Map story_map(GameObject parent)
	{
		// Two passes over s_story_map: the first makes every node, the second links them. A line
		// can name nodes whose own line comes later; sh1_athens_agora, for example, leads to
		// cp_1_2_sparta.
		GameObject go = node("story_map", parent, typeof(UI_Story_Map));
		GameObject visuals = node("visuals", go);
		visuals.SetActive(false);
		// content scrolls inside the mask node, which is passed below as the scroll mask
		// (content's parent).
		GameObject content = node("content", node("mask", visuals, typeof(RectTransform)), typeof(RectTransform));
		Dictionary<string, UI_Story_Map_Node> nodes = new Dictionary<string, UI_Story_Map_Node>();
		foreach (string line in s_story_map)
		{
			// The first word is the node's id. Every destination must also start a line of its
			// own, or the nodes lookup in the second pass throws a KeyNotFoundException.
			string id = line.Split(' ')[0];
			GameObject node_go = node(id, content);
			// For example, cp_6_7_hades becomes a CP node and sh7_hades an SH node; the Stone of
			// Lethe id becomes an SH node despite its cp prefix.
			bool hub = id.StartsWith("sh") || id == N_player_progress_data.Player_Progress_Data.C_STONE_OF_LETHE_LEVEL_ID;
			nodes[id] = hub ? (UI_Story_Map_Node)node_go.AddComponent<UI_Story_Map_SH_Node>() : node_go.AddComponent<UI_Story_Map_CP_Node>();
			fill(nodes[id], "m_level_id", id);
			// Hub nodes get five images; combat path nodes get ten, moon, star and shield among
			// them.
			string[] images = hub ? new[] { "unknown", "visited", "visited_selected", "active", "active_selected" }
			  : new[] { "unknown", "unvisited", "unvisited_selected", "visited", "visited_selected", "active", "active_selected", "moon", "star", "shield" };
			foreach (string image_name in images)
			{
				Image node_image = image(image_name, node_go, 1f);
				node_image.enabled = false;
				// Only the _selected images get an Animator.
				if (image_name.EndsWith("_selected")) node_image.gameObject.AddComponent<Animator>();
				// The field is named after the image: "visited_selected" fills
				// m_visited_selected_image. Each image starts disabled.
				fill(nodes[id], "m_" + image_name + "_image", node_image);
			}
			// SH nodes stop here: they get no filter string and no moon, star or shield sprites.
			if (hub) continue;
			fill(nodes[id], "m_filter_string", id);
			foreach (string sprite in new[] { "moon", "star", "shield" })
				fill(nodes[id], "m_inactive_" + sprite + "_sprite", new Sprite(), "m_active_" + sprite + "_sprite", new Sprite());
		}
		foreach (string line in s_story_map)
		{
			string[] ids = line.Split(' ');
			List<UI_Story_Map_Connection> connections = new List<UI_Story_Map_Connection>();
			for (int index = 1; index < ids.Length; index++)
			{
				// The connection object, named "to_" plus the destination id, sits under its
				// source node.
				GameObject connection = node("to_" + ids[index], nodes[ids[0]].gameObject, typeof(UI_Story_Map_Connection));
				Image line_image = image("line", connection, 1f);
				line_image.enabled = false;
				// The field follows the destination's node type: cp_6_7_hades leads to
				// cp_6_7_artemis_dialogue, an SH node, so it fills m_sh_destination.
				fill(connection.GetComponent<UI_Story_Map_Connection>(), "m_image", line_image, "m_inactive_sprite", new Sprite(), "m_active_sprite", new Sprite(),
				  nodes[ids[index]] is UI_Story_Map_CP_Node ? "m_cp_destination" : "m_sh_destination", nodes[ids[index]]);
				connections.Add(connection.GetComponent<UI_Story_Map_Connection>());
			}
			// SH nodes take the whole list: sh1_athens_agora gets three, and sh9_airship gets an
			// empty one. A CP node takes only its first connection, and nothing if it has none.
			if (nodes[ids[0]] is UI_Story_Map_SH_Node) fill(nodes[ids[0]], "m_connections", connections);
			else if (connections.Count > 0) fill(nodes[ids[0]], "m_connection", connections[0]);
		}

		GameObject objectives = node("objectives", visuals, typeof(UI_Story_Map_Objectives));
		UI_Objective_Icon[] icons = new UI_Objective_Icon[3];
		// Three objective icons, each with a highlight image, an icon image and a completion
		// sound.
		for (int index = 0; index < icons.Length; index++)
		{
			GameObject icon = node("objective_" + index, objectives, typeof(UI_Objective_Icon));
			fill(icon.GetComponent<UI_Objective_Icon>(), "m_highlight", image("highlight", icon, 1f), "m_icon", image("icon", icon, 1f), "m_soundFX_objective_complete", new AudioClip());
			icons[index] = icon.GetComponent<UI_Objective_Icon>();
		}
		fill(objectives.GetComponent<UI_Story_Map_Objectives>(), "m_icons", icons);

		GameObject dialogue = node("dialogue", visuals, typeof(UI_Story_Map_Dialogue));
		UI_Story_Map map = go.GetComponent<UI_Story_Map>();
		foreach (string kind in new[] { "cp", "sh" })
		{
			GameObject box = node(kind, dialogue);
			// Both boxes' buttons call the map's on_dialogue_button_click.
			GameObject box_button = button("button", box, map, "on_dialogue_button_click");
			// Only the SH box's fields carry "_SH_only". The cp box fills m_combat_path_dialogue,
			// m_button, m_button_text, m_text and m_speaker; the sh box fills
			// m_social_hub_dialogue, m_button_SH_only and the like.
			string suffix = kind == "sh" ? "_SH_only" : "";
			fill(dialogue.GetComponent<UI_Story_Map_Dialogue>(), (kind == "sh" ? "m_social_hub" : "m_combat_path") + "_dialogue", box, "m_button" + suffix, box_button,
			  "m_button_text" + suffix, text("label", box_button), "m_text" + suffix, text("text", box), "m_speaker" + suffix, text("speaker", box));
		}
		foreach (string speaker in new[] { "Diona", "Nephele", "Castor", "Plato" })
			fill(dialogue.GetComponent<UI_Story_Map_Dialogue>(), "m_" + speaker + "Portrait", image(speaker.ToLower(), dialogue, 1f).gameObject);

		// The start node is the first line's id, cp_0_start_1_athens_agora.
		fill(map, "m_scrollbar", node("scrollbar", visuals, typeof(Scrollbar)).GetComponent<Scrollbar>(), "m_scroll_content_transform", content.transform,
		  "m_scroll_mask_transform", content.transform.parent, "m_visuals_anchor", visuals, "m_start_node", nodes[s_story_map[0].Split(' ')[0]],
		  "m_objectives", objectives.GetComponent<UI_Story_Map_Objectives>(), "m_dialogue", dialogue.GetComponent<UI_Story_Map_Dialogue>(), "m_soundFX_node_select", new AudioClip());
		foreach (string ally in new[] { "agesilaus", "jackal", "makarios", "nyx", "pollux", "xenophon" })
		{
			// Each ally portrait starts disabled; its field is named from the ally, e.g.
			// m_nyx_portrait.
			Image portrait = image(ally, visuals, 1f);
			portrait.enabled = false;
			fill(map, "m_" + ally + "_portrait", portrait);
		}
		return map;
	}

	// Nothing opens it (UI_Geographic_Map.set_visible is empty); its destinations are the hubs a path from the first hub reaches.
	static void geographic_map(GameObject parent)
	{
		GameObject go = node("geographic_map", parent, typeof(UI_Geographic_Map));
		GameObject visuals = node("visuals", go);
		List<UI_Geographic_Map.Destination> destinations = new List<UI_Geographic_Map.Destination>();
		// Each destination pairs a hub id with a button of the same name under visuals; no handler
		// is given to these buttons here.
		foreach (string id in new[] { "sh2_sparta", "sh2_corinth", "sh2_rhodes" })
			destinations.Add(new UI_Geographic_Map.Destination { id = id, button = button(id, visuals) });
		fill(go.GetComponent<UI_Geographic_Map>(), "m_visuals_root", visuals, "m_destinations", destinations);
	}

	// The settings menu, closed: resolution and window mode, the three volumes and the text speed (slider, bar, value label), apply and quit;
	// and its close button, if its scene closes it by one (the hub's blocker closes it there).
	static UI_Settings_Menu settings_menu(GameObject parent, params object[] close)
	{
		GameObject go = node("settings_menu", parent, typeof(UI_Settings_Menu));
		UI_Settings_Menu menu = go.GetComponent<UI_Settings_Menu>();
		foreach (string name in new[] { "resolutions", "window_mode" })
		{
			GameObject dropdown = node(name, go, typeof(Dropdown));
			// Each dropdown's caption is a label text under it, and the menu gets it as
			// m_resolutions_dropdown or m_window_mode_dropdown.
			fill(dropdown.GetComponent<Dropdown>(), "m_CaptionText", text("label", dropdown));
			fill(menu, "m_" + name + "_dropdown", dropdown.GetComponent<Dropdown>());
		}
		foreach (string name in new[] { "master_volume", "music_volume", "sfx_volume", "text_speed" })
		{
			Slider slider = node(name, go, typeof(Slider)).GetComponent<Slider>();
			// Only the text speed gets a maximum of 4; the volumes keep the Slider's default
			// range, 0 to 1.
			if (name == "text_speed") slider.maxValue = 4f;
			// Each slider brings three fields, the slider, its bar image and its value label, e.g.
			// m_music_volume_bar.
			fill(menu, "m_" + name + "_slider", slider, "m_" + name + "_bar", image("bar", slider.gameObject, 1f), "m_" + name + "_label", text("label", slider.gameObject));
		}
		button("apply", go, menu, "on_apply");
		button("quit", go, menu, "on_quit");
		// The close arguments are passed on to button unchanged; with none, as the hub passes, no
		// close button is made.
		if (close.Length > 0) button("close", go, close);
		// Deactivated before it is returned, so the menu starts closed.
		go.SetActive(false);
		return menu;
	}

	// The fade animator's controller: its FADE_TO_BLACK and FADE_FROM_BLACK triggers play clips that turn the image black or clear.
	class Fade_Clips : MonoBehaviour
	{
		/// <summary>
		/// LateUpdate runs after the frame's Update calls, so a trigger set in Update is seen in
		/// the same frame. Each set trigger is reset so it acts once, and the colour changes at
		/// once: opaque black for FADE_TO_BLACK, fully clear for FADE_FROM_BLACK. If both are set
		/// in one frame, FADE_FROM_BLACK is handled second, so the image ends clear.
		/// </summary>
		void LateUpdate()
		{
			Animator animator = GetComponent<Animator>();
			foreach (string clip in new[] { "FADE_TO_BLACK", "FADE_FROM_BLACK" })
			{
				if (!animator.is_trigger_set(clip)) continue;
				animator.ResetTrigger(clip);
				GetComponent<Image>().color = new Color(0f, 0f, 0f, clip == "FADE_TO_BLACK" ? 1f : 0f);
			}
		}
	}
}
