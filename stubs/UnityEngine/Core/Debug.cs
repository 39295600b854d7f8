// Stand-in for Unity's UnityEngine.Debug: log lines to the console, one per call, prefixed by the level.
namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) { write("", message); }
		public static void Log(object message, Object context) { write("", message); }
		public static void LogWarning(object message) { write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { write("Warning: ", message); }
		public static void LogError(object message) { write("Error: ", message); }
		public static void LogError(object message, Object context) { write("Error: ", message); }

		static void write(string prefix, object message) {
			System.Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}
