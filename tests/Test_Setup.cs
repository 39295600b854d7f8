using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> Points the save folder at a fresh temporary folder once per test run, before any storage code reads it; starts game singletons anew. </summary>
public static class Test_Setup {

	private static string s_save_folder = null;

	public static string ensure() {
		// Only the first call creates the folder, so every test in the run shares it and clears
		// what it needs.
		if (s_save_folder == null) {
			s_save_folder = Path.Combine(Path.GetTempPath(), "game_tests_" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(s_save_folder);
			Application.set_persistent_data_path(s_save_folder);
		}
		return s_save_folder;
	}

	// Game singletons (GS()) are static and outlive a test: these are forgotten, so the next GS() or Awake makes a new one.
	public static void forget(params System.Type[] singletons) {
		// Each type passed in must declare a non-public static m_self_reference field, or the
		// field lookup gives null.
		foreach (System.Type type in singletons)
			type.GetField("m_self_reference", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
	}
}
