// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo and AnimatorClipInfo. There is no animator controller graph:
// Play sets the current state of a layer directly, triggers and bools are only kept (SetTrigger changes no state) and can be
// read back (GetBool, is_trigger_set). States have no tag and no clip unless the host or a test gives them one with define_state.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
	public struct AnimatorStateInfo {
		readonly int m_full_path_hash, m_short_name_hash, m_tag_hash;
		internal AnimatorStateInfo(int full_path_hash, int short_name_hash, int tag_hash) {
			m_full_path_hash = full_path_hash; m_short_name_hash = short_name_hash; m_tag_hash = tag_hash;
		}
		public int fullPathHash { get { return m_full_path_hash; } }
		public int shortNameHash { get { return m_short_name_hash; } }
		public int tagHash { get { return m_tag_hash; } }
	}

	public struct AnimatorClipInfo {
		readonly AnimationClip m_clip;
		internal AnimatorClipInfo(AnimationClip clip) { m_clip = clip; }
		public AnimationClip clip { get { return m_clip; } }
	}

	public class Animator : Behaviour {
		// Every string hashed so far, so that a state played by hash can still give its full path hash.
		static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();

		class State_Def { public int tag_hash; public AnimationClip clip; }

		readonly Dictionary<int, AnimatorStateInfo> m_current = new Dictionary<int, AnimatorStateInfo>();
		readonly Dictionary<int, State_Def> m_defs = new Dictionary<int, State_Def>();
		readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
		readonly HashSet<int> m_triggers = new HashSet<int>();

		public bool applyRootMotion { get; set; }

		// 32-bit FNV-1a over the UTF-8 bytes of the name.
		public static int StringToHash(string name) {
			uint h = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
			int hash = unchecked((int)h);
			lock (s_names) { s_names[hash] = name ?? ""; }
			return hash;
		}

		// Layer 0 is "Base Layer"; there are no others.
		public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : null; }

		// stateName is a state's short name or its full path "Layer.State"; layer -1 means the first layer.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			if (layer < 0) layer = 0;
			int dot = stateName.LastIndexOf('.');
			string short_name = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
			string full_path = dot >= 0 ? stateName : GetLayerName(layer) + "." + stateName;
			set_state(layer, StringToHash(full_path), StringToHash(short_name));
		}

		// stateNameHash is the hash of a short name or full path; if that string was never hashed, both hashes are the given one.
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			string name;
			lock (s_names) { if (!s_names.TryGetValue(stateNameHash, out name)) name = null; }
			if (name != null) { Play(name, layer, normalizedTime); return; }
			set_state(layer < 0 ? 0 : layer, stateNameHash, stateNameHash);
		}

		// The state last played on the layer (all hashes 0 before any).
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			AnimatorStateInfo info;
			return m_current.TryGetValue(layerIndex, out info) ? info : new AnimatorStateInfo(0, 0, 0);
		}

		// The current state's clip, if define_state gave it one; otherwise no clips.
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) {
			State_Def def = current_def(layerIndex);
			return def != null && def.clip != null ? new AnimatorClipInfo[] { new AnimatorClipInfo(def.clip) } : new AnimatorClipInfo[0];
		}

		public void SetTrigger(string name) { m_triggers.Add(StringToHash(name)); }
		public void SetTrigger(int id) { m_triggers.Add(id); }
		public void ResetTrigger(string name) { m_triggers.Remove(StringToHash(name)); }
		public void SetBool(string name, bool value) { m_bools[StringToHash(name)] = value; }
		public bool GetBool(string name) { bool b; return m_bools.TryGetValue(StringToHash(name), out b) && b; }

		// Stand-in only: whether the trigger was set and not reset since.
		public bool is_trigger_set(string name) { return m_triggers.Contains(StringToHash(name)); }

		// Stand-in only: gives the state with this short name a tag (null for none) and a clip, seen while it is current.
		public void define_state(string state_name, string tag, AnimationClip clip) {
			m_defs[StringToHash(state_name)] = new State_Def { tag_hash = tag == null ? 0 : StringToHash(tag), clip = clip };
			foreach (int layer in new List<int>(m_current.Keys)) {
				AnimatorStateInfo cur = m_current[layer];
				set_state(layer, cur.fullPathHash, cur.shortNameHash);
			}
		}

		void set_state(int layer, int full_path_hash, int short_name_hash) {
			State_Def def;
			int tag = m_defs.TryGetValue(short_name_hash, out def) ? def.tag_hash : 0;
			m_current[layer] = new AnimatorStateInfo(full_path_hash, short_name_hash, tag);
		}

		State_Def current_def(int layer) {
			AnimatorStateInfo info;
			State_Def def;
			if (!m_current.TryGetValue(layer, out info)) return null;
			return m_defs.TryGetValue(info.shortNameHash, out def) ? def : null;
		}
	}
}
