// Stand-in for Unity's UnityEngine.Material and MaterialPropertyBlock: named shader properties kept in dictionaries, no shader behind them.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	// A blank material starts with "_Color" white, as the default shaders declare it; any other colour or float never set reads as 0.
	public class Material : Object {
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		// The renderer whose own instance this is (see Renderer.material).
		internal Renderer m_owner;

		public Material() { m_colors["_Color"] = Color.white; }

		public Material(Material source) {
			if (source == null) throw new ArgumentNullException("source");
			name = source.name;
			foreach (KeyValuePair<string, Color> p in source.m_colors) m_colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in source.m_floats) m_floats[p.Key] = p.Value;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			renderQueue = source.renderQueue;
		}

		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f); }
		public void SetColor(string name, Color value) { m_colors[name] = value; }
		public float GetFloat(string name) { float f; return m_floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetFloat(string name, float value) { m_floats[name] = value; }
	}

	// Per-renderer overrides of material properties; values never set read as 0.
	public sealed class MaterialPropertyBlock {
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

		public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f); }
		public void SetColor(string name, Color value) { m_colors[name] = value; }
		public float GetFloat(string name) { float f; return m_floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetFloat(string name, float value) { m_floats[name] = value; }
		public void Clear() { m_colors.Clear(); m_floats.Clear(); }

		internal void copy_from(MaterialPropertyBlock other) {
			foreach (KeyValuePair<string, Color> p in other.m_colors) m_colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in other.m_floats) m_floats[p.Key] = p.Value;
		}
	}
}
