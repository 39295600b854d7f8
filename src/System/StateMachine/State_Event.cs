namespace N_application {
	public enum State_Machine_Event{
		MOUSE_PRESSED,
		MOUSE_RELEASED,
		MOUSE_MOVED,

		KEYBOARD_PRESSED,
		KEYBOARD_RELEASED,
		KEYBOARD_MOVED,

		PLAYER_DIED,
		
		INVALID
	}
}
