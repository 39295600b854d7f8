// Stand-in for Unity's UnityEngine.TextGenerator, UICharInfo, UILineInfo: plain monospace layout of a UI Text in its rect (no font renderer).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct UICharInfo {
		public Vector2 cursorPos;
		public float charWidth;
	}

	public struct UILineInfo {
		public int startCharIdx;
		public int height;
		public float topY;
	}

	// Every shown character is 0.6 x fontSize wide and lines are fontSize high, from the rect's top left (y up).
	// Lines break at '\n' and, at the rect's width, after the last space of the line (or mid-word if it has none).
	// With rich text, Unity's tags (b, i, size, color) are kept as characters of no width.
	public sealed class TextGenerator {
		const float advance_per_font_size = 0.6f;

		UICharInfo[] m_chars = new UICharInfo[0];
		UILineInfo[] m_lines = new UILineInfo[0];
		Rect m_extents;

		public Rect rectExtents { get { return m_extents; } }
		public UICharInfo[] GetCharactersArray() { return (UICharInfo[])m_chars.Clone(); }
		public UILineInfo[] GetLinesArray() { return (UILineInfo[])m_lines.Clone(); }

		internal void populate(string text, int font_size, bool rich_text, Rect rect) {
			float advance = advance_per_font_size * font_size;
			int n = text.Length;
			float[] widths = new float[n];
			for (int i = 0; i < n; ) {
				int tag = rich_text ? tag_length(text, i) : 0;
				if (tag > 0) { i += tag; continue; }
				widths[i] = text[i] == '\n' ? 0f : advance;
				i++;
			}

			List<int> starts = new List<int> { 0 };
			float x = 0f;
			int last_space = -1;
			for (int i = 0; i < n; i++) {
				char c = text[i];
				if (c == '\n') { starts.Add(i + 1); x = 0f; last_space = -1; continue; }
				if (c != ' ' && widths[i] > 0f && x > 0f && x + widths[i] > rect.width + 0.001f) {
					int start = last_space >= 0 ? last_space + 1 : i;
					starts.Add(start);
					last_space = -1;
					x = 0f;
					for (int k = start; k < i; k++) x += widths[k];
				}
				if (c == ' ' && widths[i] > 0f) last_space = i;
				x += widths[i];
			}

			m_chars = new UICharInfo[n];
			m_lines = new UILineInfo[starts.Count];
			for (int l = 0; l < starts.Count; l++) {
				int end = l + 1 < starts.Count ? starts[l + 1] : n;
				float top = rect.yMax - l * font_size;
				m_lines[l] = new UILineInfo { startCharIdx = starts[l], height = font_size, topY = top };
				float cx = rect.xMin;
				for (int i = starts[l]; i < end; i++) {
					m_chars[i] = new UICharInfo { cursorPos = new Vector2(cx, top), charWidth = widths[i] };
					cx += widths[i];
				}
			}
			m_extents = rect;
		}

		static readonly string[] tags = { "<b>", "</b>", "<i>", "</i>", "</size>", "</color>" };

		// Length of the rich-text tag starting at i, or 0 if none starts there.
		static int tag_length(string text, int i) {
			if (text[i] != '<') return 0;
			foreach (string t in tags) {
				if (string.CompareOrdinal(text, i, t, 0, t.Length) == 0) return t.Length;
			}
			int close = text.IndexOf('>', i);
			if (close < 0) return 0;
			if (string.CompareOrdinal(text, i, "<size=", 0, 6) == 0 || string.CompareOrdinal(text, i, "<color=", 0, 7) == 0) return close - i + 1;
			return 0;
		}
	}
}
