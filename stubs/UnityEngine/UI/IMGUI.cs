// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUIUtility): Player_Loop calls OnGUI once a frame;
// what it draws (labels, buttons) is kept for the host until the next pass, a button the host pressed returns true once on the next pass.
// No layout or rendering; Begin/End must pair up.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class GUI {
		// Host API: one label or button the last pass drew, and the object whose behaviour drew it.
		public sealed class Drawn {
			public GameObject owner;
			public bool button;
			public string text;
		}

		static List<Drawn> s_drawn = new List<Drawn>();
		static List<Drawn> s_drawing = new List<Drawn>();
		static GameObject s_owner;
		static string s_pressed;

		public static bool Button(Rect position, string text) { return draw(true, text); }

		// Host API: what the last pass drew, in drawing order.
		public static List<Drawn> drawn { get { return s_drawn; } }

		// Host API: presses the first button of that text on the next pass; false if the last pass drew none.
		public static bool press(string text) {
			if (!s_drawn.Exists(d => d.button && d.text == text)) return false;
			s_pressed = text;
			return true;
		}

		internal static bool draw(bool button, string text) {
			s_drawing.Add(new Drawn { owner = s_owner, button = button, text = text });
			if (!button || text != s_pressed) return false;
			s_pressed = null;
			return true;
		}

		// OnGUI of each enabled, started behaviour, after LateUpdate (Unity's input and repaint events as one call).
		internal static void run_pass(Component[] live) {
			s_drawing = new List<Drawn>();
			foreach (Component c in live) {
				if (c.m_destroyed || !c.m_on || !c.m_started) continue;
				s_owner = c.gameObject;
				GUILayout.reset();
				c.send("OnGUI");
			}
			s_drawn = s_drawing;
			s_pressed = null;
		}

		internal static void reset() { s_drawn = new List<Drawn>(); s_pressed = null; }
	}

	public sealed class GUILayoutOption {
		internal readonly string kind;
		internal readonly float value;

		internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
	}

	public static class GUILayout {
		static readonly Stack<string> s_groups = new Stack<string>();

		static void begin(string group) { s_groups.Push(group); }
		internal static void reset() { s_groups.Clear(); }

		static void end(string group) {
			if (s_groups.Count == 0 || s_groups.Peek() != group) {
				Debug.LogError("GUILayout: End" + group + " without a matching Begin" + group);
				return;
			}
			s_groups.Pop();
		}

		public static void BeginArea(Rect screenRect) { begin("Area"); }
		public static void EndArea() { end("Area"); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { begin("Horizontal"); }
		public static void EndHorizontal() { end("Horizontal"); }
		public static void BeginVertical(params GUILayoutOption[] options) { begin("Vertical"); }
		public static void EndVertical() { end("Vertical"); }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { begin("ScrollView"); return scrollPosition; }
		public static void EndScrollView() { end("ScrollView"); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.draw(true, text); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.draw(false, text); }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
	}

	public sealed class GUIUtility {
		// The clipboard, kept in memory.
		public static string systemCopyBuffer { get; set; } = "";
		internal static void reset() { systemCopyBuffer = ""; }
	}
}
