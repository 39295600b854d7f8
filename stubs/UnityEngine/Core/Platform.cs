// Stand-in for Unity's UnityEngine.Application, Input, KeyCode, Screen, Resolution, Cursor and CursorMode: plain kept state a host can set.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Application {
		static string s_persistent_data_path;
		// Set by Quit(); a host reads it.
		public static bool quit_requested;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }

		// GAME_DATA_PATH, else the src/Assets folder of the checkout holding the running assembly.
		public static string dataPath {
			get {
				string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (!string.IsNullOrEmpty(env)) return env;
				// CodeBase is where the assembly was loaded from before a test runner shadow-copied it.
				string start = Path.GetDirectoryName(new Uri(typeof(Application).Assembly.CodeBase).LocalPath);
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
					string assets = Path.Combine(Path.Combine(d.FullName, "src"), "Assets");
					if (Directory.Exists(assets)) return assets.Replace('\\', '/');
				}
				return Path.Combine(start, "Assets").Replace('\\', '/');
			}
		}

		// GAME_PERSISTENT_DATA_PATH, else "game_saves" under the user's local application data; created when asked for.
		public static string persistentDataPath {
			get {
				string path = s_persistent_data_path ?? Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game_saves");
				Directory.CreateDirectory(path);
				return path.Replace('\\', '/');
			}
		}
		public static void set_persistent_data_path(string path) { s_persistent_data_path = path; }

		public static void Quit() {
			quit_requested = true;
			Debug.Log("Application.Quit requested");
		}
	}

	public enum KeyCode { None = 0, A = 97, D = 100, E = 101, F = 102, Q = 113, R = 114, S = 115, W = 119 }

	public static class Input {
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		static Vector3 s_mouse_position;

		public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
		// Key names as Unity spells them for letters ("a", "w", ...).
		public static bool GetKey(string name) {
			KeyCode key;
			if (name == null || name.Length != 1 || !char.IsLetter(name[0]) || !Enum.TryParse(name, true, out key)) throw new ArgumentException("Input Key named: " + name + " is unknown");
			return GetKey(key);
		}
		public static Vector3 mousePosition { get { return s_mouse_position; } }

		public static void set_key(KeyCode key, bool down) { if (down) s_keys.Add(key); else s_keys.Remove(key); }
		public static void set_mouse_position(Vector3 p) { s_mouse_position = p; }
		internal static void reset() { s_keys.Clear(); s_mouse_position = Vector3.zero; }
	}

	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen {
		static int s_width, s_height;
		static bool s_full_screen;
		static Screen() { reset(); }

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static bool fullScreen { get { return s_full_screen; } set { s_full_screen = value; } }
		// The modes the (imaginary) display offers.
		public static Resolution[] resolutions {
			get {
				return new Resolution[] {
					new Resolution { width = 1280, height = 720 },
					new Resolution { width = 1600, height = 900 },
					new Resolution { width = 1920, height = 1080 }
				};
			}
		}
		public static void SetResolution(int width, int height, bool fullscreen) {
			s_width = width;
			s_height = height;
			s_full_screen = fullscreen;
		}
		internal static void reset() { SetResolution(1920, 1080, false); }
	}

	public enum CursorMode { Auto = 0 }

	public static class Cursor {
		internal static Texture2D s_texture;
		internal static Vector2 s_hotspot;
		internal static CursorMode s_mode;
		// Not Unity's: the texture the cursor shows (null: the system's), for a host's screen.
		public static Texture2D texture { get { return s_texture; } }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) {
			s_texture = texture;
			s_hotspot = hotspot;
			s_mode = cursorMode;
		}
		internal static void reset() { SetCursor(null, Vector2.zero, CursorMode.Auto); }
	}
}
