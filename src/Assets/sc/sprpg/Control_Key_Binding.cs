using UnityEngine;

namespace N_control
{
	public delegate void Control_Function(Vector2 mouse_position);

	// A key and the function it runs while held (every frame if m_allow_repeat, else once per press).
	public class Control_Key_Binding
	{
		public KeyCode m_key;
		public Control_Function m_control_function;
		public bool m_allow_repeat;

		public Control_Key_Binding(KeyCode key, Control_Function control_function, bool allow_repeat)
		{
			m_key = key;
			m_control_function = control_function;
			m_allow_repeat = allow_repeat;
		}
	}
}
