// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUIUtility): draws nothing, no button is ever pressed, Begin/End must pair up.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class GUI {
		public static bool Button(Rect position, string text) { return false; }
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

		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
	}

	public sealed class GUIUtility {
		// The clipboard, kept in memory.
		public static string systemCopyBuffer { get; set; } = "";
		internal static void reset() { systemCopyBuffer = ""; }
	}
}
