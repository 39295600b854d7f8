/*
 * Filters debug messages by named channel and prints them through Unity's console. The static
 * entry points lazily create one persistent GameObject that carries this component and its map
 * from channel to level. A message prints only if its channel is registered at a level at or above
 * the message's level. Outside play mode there is no instance, so messages print without any
 * filtering. Calls marked Conditional are stripped, along with their argument expressions, from
 * builds that lack the symbol.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

namespace N_application {
	public class Log : MonoBehaviour {

		/// <summary>
		/// Filtering compares by declaration order. A channel registered at Warn passes error and
		/// warn but drops log (Verbose), and None drops everything.
		/// </summary>
		public enum E_Level{
			None,
			Error,
			Warn,
			Verbose
		}

		/// <summary>
		/// Created in Awake, so only the live instance has a map.
		/// </summary>
		private Dictionary<string, E_Level> m_channel_level_map;

		private static Log m_self_reference;
		/// <summary>
		/// Stays set once the instance is destroyed, so verify_initialization does not spawn a new
		/// logger while the application is closing.
		/// </summary>
		private static bool m_application_is_shutting_down;

		#region UNITY_CALLS
		private void Awake(){
			m_channel_level_map = new Dictionary<string, E_Level> ();
		}

		private void OnDestroy(){
			m_application_is_shutting_down = true;
		}
		#endregion
		
		#region SETUP_AND_TEARDOWN
		private static void verify_initialization(){
			// Never creates an object in edit mode or after shutdown, so try_post_message then
			// takes its other branches.
			if (Application.isPlaying == false || m_application_is_shutting_down == true) {
				return;
			}
			if(m_self_reference == null){
				GameObject log_game_object = new GameObject("Log");
				Log log_instance = log_game_object.AddComponent<Log>();
				m_self_reference = log_instance;

				// Keeps channel registrations alive across scene loads.
				GameObject.DontDestroyOnLoad (log_game_object);
			}
		}
		#endregion

		#region LOGGING_METHODS
		private static void try_post_message(string channel, string message, E_Level level){
			if (m_self_reference != null) {
				// The behavior in the editor is a little" buggy" in this initial pass.  In particular exiting
				//   and entering play mode, then selecting something in the hierarchy pane will trigger a bug
				//   in Unity itself that will make the Logger disappear
				if (m_self_reference.m_channel_level_map != null) {
					Dictionary<string, E_Level> channel_level_map = m_self_reference.m_channel_level_map;
					// Messages on unregistered channels are dropped silently.
					if (channel_level_map.ContainsKey (channel) && channel_level_map [channel] >= level) {
						string formatted_message = channel + ": " + message;
						if (level == E_Level.Error) {
							UnityEngine.Debug.LogError (formatted_message);
						} else if (level == E_Level.Warn) {
							UnityEngine.Debug.LogWarning (formatted_message);
						} else {
							UnityEngine.Debug.Log (formatted_message);
						}
					}
				}
			} else if(Application.isPlaying == false){
				string formatted_message = channel + ": " + message;
				if (level == E_Level.Error) {
					UnityEngine.Debug.LogError (formatted_message);
				} else if (level == E_Level.Warn) {
					UnityEngine.Debug.LogWarning (formatted_message);
				} else {
					UnityEngine.Debug.Log (formatted_message);
				}
			}
		}

		[Conditional("DEBUG")]
		public static void register_channel(string channel, E_Level level){
			verify_initialization ();
			if (m_self_reference != null) {
				// The indexer assignment means registering a channel again overwrites its level.
				m_self_reference.m_channel_level_map [channel] = level;
			}
		}

		[Conditional("DEBUG")]
		public static void log(string channel, string message){
			verify_initialization ();
			try_post_message (channel, message, E_Level.Verbose);
		}

		[Conditional("DEBUG")]
		public static void warn(string channel, string message){
			verify_initialization();
			try_post_message(channel, message, E_Level.Warn);
		}

		[Conditional("DEBUG")]
		public static void error(string channel, string message){
			verify_initialization();
			try_post_message(channel, message, E_Level.Error);
		}

		[Conditional("UNITY_EDITOR")]
		public static void get_channel_lists(ref List<string> channel_names, ref List<E_Level> channel_levels){
			// Fills both lists in parallel, so the same index pairs a name with its level. It
			// reads the live instance, so some earlier logging call must have created it.
			channel_names.Clear ();
			channel_levels.Clear ();

			Dictionary<string, E_Level> map = m_self_reference.m_channel_level_map;
			
			foreach(KeyValuePair<string, E_Level> pair in map){
				channel_names.Add (pair.Key);
				channel_levels.Add (pair.Value);
			}
		}

		#endregion
	}
}
