/*
 * Turns combat-time player input into Game_State_Machine events and combat camera moves, through
 * one lazily created instance. Clicks on an actor or tile and screen drags arrive through the two
 * process_input_event overloads, and UI buttons use the select, hover, confirm and cancel methods;
 * each of these fires a state machine event. update() polls the keyboard every frame and runs the
 * bound pan, rotate or zoom function. Everything gated by m_is_enabled stays inert until
 * set_enabled(true), and an active drag blocks clicks until the drag ends.
 */
using UnityEngine;

using System.Collections.Generic;

namespace N_combat_path {
	using game = N_game;
	using control = N_control;

	public class Combat_Path_Control_System
	{
		/// <summary>
		/// Screen units per second for keyboard panning; pan() scales a unit direction by this and
		/// Time.deltaTime, so at 60 fps a held key moves about 12.5 units per frame.
		/// </summary>
		private const float C_KB_PAN_SPEED = 750f;

		// Static shit
		private static Combat_Path_Control_System m_self_reference = null;
		/// <summary>
		/// Creates the instance on first call; with the constructor private, this is the only way
		/// to obtain one.
		/// </summary>
		public static Combat_Path_Control_System GS()
		{
			if (null == m_self_reference)
			{
				m_self_reference = new Combat_Path_Control_System();
			}

			return m_self_reference;
		}

		/// <summary>
		/// Builds the key bindings once, when GS() first creates the instance.
		/// </summary>
		private Combat_Path_Control_System()
		{
			initialize_keyboard_controls();
		}

		/// <summary>
		/// Gates both process_input_event overloads and keyboard polling in update(); the flag
		/// starts false.
		/// </summary>
		public void set_enabled(bool value)
		{
			m_is_enabled = value;
		}

		// Input methods
		public void process_input_event(control.E_Input_Event evt, Actor click_actor, Tile_Cap click_tile)
		{
			// Clicks are dropped while m_is_dragging is set, so the release at the end of a drag
			// does not also select something.
			if (m_is_enabled && !m_is_dragging && control.E_Input_Event.EIE_Click == evt)
			{
				// An actor takes precedence over a tile; with both null nothing fires.
				if (click_actor != null)
					game.Game_State_Machine.GS().fire_event(
						new game.game_state_machine_event(game.E_Game_State_Event_Type.SELECT_ACTOR), click_actor);

				else if (click_tile != null)
				{
					// The tile's world position is mapped back to a grid position, and an INVALID
					// result fires no event.
					Game_Position clicked_position = Base_Level.get_game_position(click_tile.transform.position);
					if (Game_Position.INVALID != clicked_position)
						game.Game_State_Machine.GS().fire_event(
							new game.game_state_machine_event(game.E_Game_State_Event_Type.SELECT_TILE), clicked_position);
				}
			}
		}

		public void process_input_event(Vector2 mouse_position, Vector2 mouse_delta, control.E_Input_Event evt)
		{
			if (m_is_enabled)
			{
				if (control.E_Input_Event.EIE_Drag == evt)
				{
					// Every drag event sets the flag and forwards that event's delta;
					// mouse_position is not used.
					m_is_dragging = true;
					Vector2 drag_delta = mouse_delta;
					game.Game_State_Machine.GS().fire_event(
						new game.game_state_machine_event(game.E_Game_State_Event_Type.SCREEN_DRAG), drag_delta);
				}

				else if (control.E_Input_Event.EIE_DragEnd == evt)
				{
					// Clearing the flag here lets later clicks through again.
					m_is_dragging = false;
					game.Game_State_Machine.GS().fire_event(
						new game.game_state_machine_event(game.E_Game_State_Event_Type.SCREEN_DRAG_END), null);
				}
			}
		}

		public void select_actor(Actor actor)
		{
			game.Game_State_Machine.GS().fire_event(
				new game.game_state_machine_event(game.E_Game_State_Event_Type.SELECT_ACTOR), actor);
		}

		public void select_actor_portrait(Actor actor)
		{
			game.Game_State_Machine.GS().fire_event(
				new game.game_state_machine_event(game.E_Game_State_Event_Type.SELECT_ACTOR_PORTRAIT), actor);
		}

		public void hover_ability(Ability_Info ability)
		{
			game.Game_State_Machine.GS().fire_event(
				new game.game_state_machine_event(game.E_Game_State_Event_Type.HOVER_ACTION_ABILITY), ability);
		}

		public void select_ability(Ability_Info ability)
		{
			game.Game_State_Machine.GS().fire_event(
				new game.game_state_machine_event(game.E_Game_State_Event_Type.SELECT_ACTION_ABILITY), ability);
		}

		/// <summary>
		/// Fires the same CANCEL_ACTION_DETAIL event with a null payload as cancel_action().
		/// </summary>
		public void cancel_ability(Ability_Info ability)
		{
			game.Game_State_Machine.GS().fire_event(
				new game.game_state_machine_event(game.E_Game_State_Event_Type.CANCEL_ACTION_DETAIL), null);
		}

		public void confirm_action()
		{
			game.Game_State_Machine.GS().fire_event(
				new game.game_state_machine_event(game.E_Game_State_Event_Type.CONFIRM), null);
		}

		public void cancel_action()
		{
			game.Game_State_Machine.GS().fire_event(
				new game.game_state_machine_event(game.E_Game_State_Event_Type.CANCEL_ACTION_DETAIL), null);
		}

		/// <summary>
		/// Public overloads for callers without a mouse position; the rotate functions ignore the
		/// vector.
		/// </summary>
		public void rotate_right() { rotate_right(Vector2.zero); }
		public void rotate_left() { rotate_left(Vector2.zero); }

	////////////////////////////////////////

		public void update()
		{
			// All keyboard polling below, down to the "End of if" brace, runs only while enabled.
			if (m_is_enabled)
			{
				Vector2 mouse_position = (Vector2)Input.mousePosition;

////////////////////////////////////////
			m_keys_pressed_this_frame.Clear();
			foreach (control.Control_Key_Binding key_obj in m_keyboard_controls)
			{
				if (Input.GetKey(key_obj.m_key))
				{
					m_keys_pressed_this_frame.Add(key_obj.m_key);
					// Non-repeating keys fire only on the frame they go down: if Q is held for
					// three frames, rotate_left runs on the first, then is skipped because Q is in
					// last frame's list. Repeating pan keys run every frame.
					if (key_obj.m_allow_repeat || !m_keys_pressed_last_frame.Contains(key_obj.m_key))
						key_obj.m_control_function( mouse_position );
				}
			}

			// Copies this frame's held keys so the next update() can detect newly pressed keys.
			m_keys_pressed_last_frame.Clear();
			foreach (KeyCode key in m_keys_pressed_this_frame)
				m_keys_pressed_last_frame.Add(key);
		}  // End of if
	}

	////////////////////////////////////////

		private void initialize_keyboard_controls()
		{
			// Pan bindings pass true for the last argument and the rotate and zoom bindings pass
			// false; update() reads m_allow_repeat from each binding.
			m_keyboard_controls = new List<control.Control_Key_Binding>();

			// WASD controlled panning
			m_keyboard_controls.Add(new control.Control_Key_Binding(KeyCode.W, new control.Control_Function(pan_up), true));
			m_keyboard_controls.Add(new control.Control_Key_Binding(KeyCode.A, new control.Control_Function(pan_left), true));
			m_keyboard_controls.Add(new control.Control_Key_Binding(KeyCode.S, new control.Control_Function(pan_down), true));
			m_keyboard_controls.Add(new control.Control_Key_Binding(KeyCode.D, new control.Control_Function(pan_right), true));

			//QE controlled rotating
			m_keyboard_controls.Add(new control.Control_Key_Binding(KeyCode.Q, new control.Control_Function(rotate_left), false));
			m_keyboard_controls.Add(new control.Control_Key_Binding(KeyCode.E, new control.Control_Function(rotate_right), false));

			// Control zoom
			m_keyboard_controls.Add(new control.Control_Key_Binding(KeyCode.R, new control.Control_Function(zoom_in), false));
			m_keyboard_controls.Add(new control.Control_Key_Binding(KeyCode.F, new control.Control_Function(zoom_out), false));

			// Initial capacity only; the lists grow if more keys are held.
			m_keys_pressed_this_frame = new List<KeyCode>(4);
			m_keys_pressed_last_frame = new List<KeyCode>(4);
		}

		private void pan_up(Vector2 mouse_position)
		{
			// Each pan key sends the negated direction of its label as a drag delta: W (up) sends
			// (0, -1), D (right) sends (-1, 0).
			Vector2 drag_delta = new Vector2(0f, -1f);
			pan(drag_delta);
		}

		private void pan_left(Vector2 mouse_position)
		{
			Vector2 drag_delta = new Vector2(1f, 0f);
			pan(drag_delta);
		}

		private void pan_down(Vector2 mouse_position)
		{
			Vector2 drag_delta = new Vector2(0f, 1f);
			pan(drag_delta);
		}

		private void pan_right(Vector2 mouse_position)
		{
			Vector2 drag_delta = new Vector2(-1f, 0f);
			pan(drag_delta);
		}

		private void pan(Vector2 drag_delta)
		{
			// Scaling by frame time makes speed frame-rate independent; at a deltaTime of 0.02 a
			// unit delta becomes (0, 15) or similar.
			drag_delta *= (C_KB_PAN_SPEED * Time.deltaTime);
			Combat_Path.GS().get_combat_camera().try_screen_drag(drag_delta);
		}

		private void rotate_left(Vector2 mouse_position)
		{
			Combat_Path.GS().get_combat_camera().rotate(E_Direction.Left);
		}

		private void rotate_right(Vector2 mouse_position)
		{
			Combat_Path.GS().get_combat_camera().rotate(E_Direction.Right);
		}

		private void zoom_in(Vector2 mouse_position)
		{
			// One zoom step per key press, since R and F do not repeat.
			Combat_Path.GS().get_combat_camera().zoom(1f);
		}

		private void zoom_out(Vector2 mouse_position)
		{
			Combat_Path.GS().get_combat_camera().zoom(-1f);
		}

		private void skip_turn(Vector2 mouse_position)
		{
		}

		private void toggle_debug_menu(Vector2 mouse_position)
		{
			Debug_Menu.GS().toggle_visibility();
		}

		private void send_debug_pick(Vector2 mouse_position)
		{
			Debug_Menu.GS().send_pick_position(mouse_position);
		}

		private void finish_combat_path(Vector2 mouse_position)
		{
			if (Combat_Path.GS() != null)
			{
			}
		}

	////////////////////////

	//#//

		// Variables
		private List<control.Control_Key_Binding> m_keyboard_controls;
		private bool m_is_enabled = false;
		private bool m_is_dragging = false;

		/// <summary>
		/// Static, so shared across instances, while GS() only ever makes one.
		/// </summary>
		private static List<KeyCode> m_keys_pressed_this_frame;
		private static List<KeyCode> m_keys_pressed_last_frame;

	//#//
	}
}
