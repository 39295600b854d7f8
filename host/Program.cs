// The Unity player's part: sets up the stand-in, loads the first scene "intro" (Scenes builds the scenes), runs frames and
// takes typed commands. Debug's log goes to the standard output, and so does what comes into view.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Program
{
	const float C_FRAME_SECONDS = 1f / 30f;
	const int C_FRAMES_PER_COMMAND = 10;
	const string C_USAGE = "commands: click <object name or path, tile x z, actor x z, or GUI button text> [\"word\"] | hover <object, tile x z or actor x z> | press <object> | release"
	  + " | set <slider or dropdown> <value> | key <letter> [up] | frames <n> | console <command line> | quit";
	const string C_SCREEN_FILE = "screen.txt";

	static readonly Dictionary<string, string> s_in_view = new Dictionary<string, string>();

	// Optional argument: the save folder (else the stand-in's, see Application.persistentDataPath).
	static int Main(string[] args)
	{
		if (args.Length > 0) Application.set_persistent_data_path(args[0]);
		// As Unity's player does, the screen mode last set is kept for the next start.
		string screen_file = System.IO.Path.Combine(Application.persistentDataPath, C_SCREEN_FILE);
		if (System.IO.File.Exists(screen_file))
		{
			string[] screen = System.IO.File.ReadAllText(screen_file).Split(' ');
			Screen.SetResolution(int.Parse(screen[0]), int.Parse(screen[1]), bool.Parse(screen[2]));
		}
		SceneManager.set_scene_builder(Scenes.build);
		SceneManager.LoadScene("intro");
		run_frames(C_FRAMES_PER_COMMAND);
		Console.WriteLine(C_USAGE);
		string line;
		while (!Application.quit_requested && (line = Console.ReadLine()) != null)
		{
			if (Console.IsInputRedirected) Console.WriteLine("> " + line);
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			string arg = words.Length > 1 ? words[1].Trim() : "";
			int count;
			if (words[0] == "quit") break;
			else if (words[0] == "click") click(arg);
			else if (words[0] == "hover") hover(arg);
			else if (words[0] == "press") { if (!EventSystem.press(Scenes.find(arg))) Console.WriteLine("nothing takes the pointer on " + arg); }
			else if (words[0] == "release") EventSystem.release();
			else if (words[0] == "set") set(arg);
			else if (words[0] == "key") key(arg);
			else if (words[0] == "console") console(arg);
			else if (words[0] == "frames" && int.TryParse(arg, out count)) { run_frames(count); continue; }
			else Console.WriteLine(C_USAGE);
			run_frames(C_FRAMES_PER_COMMAND);
		}
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
		System.IO.File.WriteAllText(screen_file, Screen.width + " " + Screen.height + " " + Screen.fullScreen);
		return 0;
	}

	static void click(string name)
	{
		GameObject target = Scenes.find(name);
		if (target == null || !shown(target.transform))
		{
			if (!GUI.press(name)) Console.WriteLine("no " + name + " in view");
		}
		else if (!EventSystem.click(target)) Console.WriteLine("nothing takes a click on " + name);
	}

	// Drags a slider's handle to the value, or picks a dropdown's option of that index.
	static void set(string arg)
	{
		int space = arg.LastIndexOf(' ');
		GameObject target = space > 0 ? Scenes.find(arg.Substring(0, space)) : null;
		float value;
		if (target == null || !float.TryParse(arg.Substring(space + 1), out value)) Console.WriteLine("no " + arg + " in view");
		else if (target.GetComponent<Slider>() != null) target.GetComponent<Slider>().value = value;
		else if (target.GetComponent<Dropdown>() != null) target.GetComponent<Dropdown>().value = (int)value;
		else Console.WriteLine(arg.Substring(0, space) + " is no slider or dropdown");
	}

	// The pointer moves onto the object (leaving the one it was on).
	static GameObject s_hovered;
	static void hover(string name)
	{
		GameObject target = Scenes.find(name);
		if (target == null || slid_in(target.transform)) { Console.WriteLine("no " + name + " in view"); return; }
		hover_off();
		s_hovered = target;
		if (!EventSystem.hover(target, true)) Console.WriteLine("nothing takes the pointer on " + name);
	}

	static void hover_off()
	{
		if (s_hovered != null) EventSystem.hover(s_hovered, false);
		s_hovered = null;
	}

	static void key(string arg)
	{
		string[] words = arg.Split(' ');
		KeyCode code;
		if (words[0].Length == 1 && char.IsLetter(words[0][0]) && Enum.TryParse(words[0], true, out code)) Input.set_key(code, words.Length < 2 || words[1] != "up");
		else Console.WriteLine("no key " + words[0]);
	}

	// The game's debug console has commands but no window: the line goes to its command processor as the window would send it.
	static void console(string line)
	{
		try { N_application.Console.get_command_processor().process_command(line); }
		catch (Exception e) { Debug.LogError(e.ToString()); }
	}

	static void run_frames(int count)
	{
		for (int frame = 0; frame < count && !Application.quit_requested; frame++)
		{
			Player_Loop.run_frame(C_FRAME_SECONDS);
			// The pointer leaves an object that slid away or went from under it, as the event system sees the next frame.
			if (s_hovered != null && (!s_hovered.activeInHierarchy || slid_in(s_hovered.transform))) hover_off();
			print_view_changes();
		}
	}

	// The text-mode screen: what came into view or left it this frame (graphics not fully transparent, texts, buttons) outside slid-in panels,
	// what OnGUI drew, the clip each audio source plays, the audio mixer's volumes, the renderers of the world with the tile (x,z)
	// they are over, where the enabled cameras look, and a cursor set in place of the system's.
	static void print_view_changes()
	{
		Dictionary<string, string> now = new Dictionary<string, string>();
		// One search of the world a frame (a search goes through every component, the prefabs' too): the graphics, renderers, cameras, buttons and audio sources are behaviours.
		Behaviour[] live = (Behaviour[])Object.FindObjectsOfType(typeof(Behaviour));
		foreach (Graphic graphic in Array.FindAll(live, b => b is Graphic))
		{
			Text text = graphic as Text;
			Image image = graphic as Image;
			if (graphic.enabled && graphic.color.a > 0f && (text == null || text.text != "") && !slid_in(graphic.transform))
				now[path(graphic.transform)] = text != null ? " \"" + text.text + "\"" : image != null && image.sprite != null && image.sprite.name != "" ? " " + image.sprite.name : "";
		}
		foreach (Renderer renderer in Array.FindAll(live, b => b is Renderer))
			if (renderer.enabled) now[path(renderer.transform) + string.Format(" at {0:0},{1:0}", renderer.transform.position.x, renderer.transform.position.z)] = look(renderer);
		foreach (Camera camera in Array.FindAll(live, b => b is Camera))
		{
			Vector3 at = camera.transform.position, forward = camera.transform.forward;
			if (forward.y < -0.01f) at -= forward * (at.y / forward.y);
			if (camera.enabled) now[path(camera.transform)] = string.Format(" looks at {0:0},{1:0} turned {2:0} zoom {3:0}", at.x, at.z, camera.transform.eulerAngles.y, camera.orthographicSize);
		}
		foreach (Button button in Array.FindAll(live, b => b is Button))
			if (shown(button.transform)) now[path(button.transform)] = " [button]";
		foreach (GUI.Drawn drawn in GUI.drawn)
			if (drawn.owner != null) now[path(drawn.owner.transform) + "/" + drawn.text] = drawn.button ? " [GUI button]" : " [GUI label]";
		foreach (AudioSource source in Array.FindAll(live, b => b is AudioSource))
			if (source.isPlaying && source.clip != null) now[path(source.transform) + "/AudioSource[" + Array.IndexOf(source.GetComponents<AudioSource>(), source) + "]"] = " plays " + source.clip.name;
		if (Cursor.texture != null) now["cursor"] = " " + Cursor.texture.name;
		now["screen"] = string.Format(" {0} x {1} {2}", Screen.width, Screen.height, Screen.fullScreen ? "fullscreen" : "windowed");
		foreach (KeyValuePair<string, float> volume in Scenes.s_master_mixer.parameters) now["master_mixer/" + volume.Key] = string.Format(" {0:0.0} dB", volume.Value);
		foreach (KeyValuePair<string, string> shown in new List<KeyValuePair<string, string>>(s_in_view))
			if (!now.ContainsKey(shown.Key)) { Console.WriteLine(string.Format("[{0:0.00}s] - {1}", Time.time, shown.Key)); s_in_view.Remove(shown.Key); }
		foreach (KeyValuePair<string, string> shown in now)
		{
			string before;
			if (s_in_view.TryGetValue(shown.Key, out before) && before == shown.Value) continue;
			Console.WriteLine(string.Format("[{0:0.00}s] + {1}{2}", Time.time, shown.Key, shown.Value));
			s_in_view[shown.Key] = shown.Value;
		}
	}

	// A sprite's tint, the colour its property block replaces it with, an outline's colour, and a render queue other than the opaque one (a see-through mesh).
	static string look(Renderer renderer)
	{
		SpriteRenderer sprite = renderer as SpriteRenderer;
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		renderer.GetPropertyBlock(block);
		string look = sprite != null && sprite.color != Color.white ? " tint " + rgb(sprite.color) : "";
		if (block.GetFloat("_ReplacePercent") > 0f) look += " replaced by " + rgb(block.GetColor("_ReplaceColor"));
		if (renderer.name == "outline") look += " outline " + rgb(renderer.material.color);
		if (renderer.sharedMaterial != null && renderer.sharedMaterial.renderQueue != 2000) look += " render queue " + renderer.sharedMaterial.renderQueue;
		return look;
	}

	static string rgb(Color color)
	{
		return string.Format("{0:0.##},{1:0.##},{2:0.##}", color.r, color.g, color.b);
	}

	// Outside slid-in panels, and its graphic (if it has one) turned on.
	static bool shown(Transform transform)
	{
		Graphic graphic = transform.GetComponent<Graphic>();
		return !slid_in(transform) && (graphic == null || graphic.enabled);
	}

	static bool slid_in(Transform transform)
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			UI_Slide_Panel panel = t.GetComponent<UI_Slide_Panel>();
			if (panel != null && !panel.is_revealed() && panel.is_finished_sliding()) return true;
			// A character bar nests each portrait under the one before it, which it slides one slot further: a portrait slid in hides only itself.
			if (t.GetComponent<UI_Character_Bar_Portrait>() != null) t = t.GetComponentInParent<N_combat_path.UI_Character_Bar>().transform;
		}
		return false;
	}

	static string path(Transform transform)
	{
		return transform.parent == null ? transform.name : path(transform.parent) + "/" + transform.name;
	}

}
