// Stand-in for the Unity player (the host program, not on this machine): builds scene 0 (the Android splash) and
// scene 1 (the scene the game expects), runs frames of 1/60 s and plays the user's typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
	const float FrameTime = 1f / 60f;
	static int pendingLevel = -1;
	public static bool quit { get; private set; }

	/// Starts the player as the Android build does: scene 0, whose splash script loads scene 1.
	public static void Boot()
	{
		Engine.ClearScene(true);
		quit = false;
		Application.onQuit = () => quit = true;
		Application.onLoadLevel = level => pendingLevel = level;
		LoadLevel(0);
		Frame();
	}

	static void LoadLevel(int level)
	{
		Engine.ClearScene(false);
		if (level == 0)
		{
			var splash = new GameObject("SplashScreen", typeof(GUITexture));
			splash.AddComponent<AndroidSplashScreen>().tex = splash.GetComponent<GUITexture>();
			return;
		}
		var root = new GameObject("UI Root", typeof(UIRoot));
		var camera = new GameObject("Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().orthographic = true;
		camera.AddComponent<UICamera>();
		camera.transform.SetParent(root.transform, false);
		new GameObject("MainController", typeof(sbMainController)).transform.SetParent(root.transform, false);
		new GameObject("SoundManager", typeof(AudioSource), typeof(sbSoundManager));
	}

	/// One frame, then the scene that Application.LoadLevel asked for.
	public static void Frame()
	{
		Engine.Frame(FrameTime);
		if (pendingLevel < 0) return;
		int level = pendingLevel;
		pendingLevel = -1;
		LoadLevel(level);
	}

	public static void Wait(float seconds)
	{
		for (int n = (int)Math.Round(seconds / FrameTime); n > 0 && !quit; n--) Frame();
	}

	/// PATH is a "/" path from a root object, or a path from an active object of that name; NAME#N is the N-th
	/// (from 0) of the objects of that name.
	public static GameObject Find(string path)
	{
		string[] parts = path.Trim('/').Split('/');
		IEnumerable<Transform> level = path.StartsWith("/") ? Engine.Roots.Select(r => r.transform) : Engine.AllObjects(false).Select(g => g.transform);
		Transform found = null;
		foreach (string part in parts)
		{
			string name = part;
			int index = 0, hash = part.LastIndexOf('#');
			if (hash > 0 && int.TryParse(part.Substring(hash + 1), out index)) name = part.Substring(0, hash);
			found = level.Where(t => t.name == name && t.gameObject.activeInHierarchy).Skip(index).FirstOrDefault();
			if (found == null) return null;
			level = found.Cast<Transform>();
		}
		return found.gameObject;
	}

	/// Press and release as a touch would, at the object's point: on its own collider or, without one, on the
	/// collider there (a widget's first, as NGUI sorts them).
	public static string Click(string path)
	{
		GameObject go = Find(path);
		if (go == null) return "no active object " + path;
		Vector3 point = go.transform.position;
		GameObject target = go;
		if (!HasCollider(go))
			target = Engine.AllObjects(false).Where(g => g.activeInHierarchy && HasCollider(g) && Contains(g, point))
				.OrderBy(g => g.GetComponent<UIWidget>() != null).LastOrDefault();
		if (target == null) return "nothing to touch at " + path;
		Vector3 screen = UICamera.ScreenPoint(point);
		UICamera.Press(target, true);
		Input.mousePosition = screen;
		Engine.EndOfFrame();
		Frame();
		UICamera.Press(target, false);
		UICamera.Click(target);
		Input.mousePosition = screen;
		Engine.EndOfFrame();
		Frame();
		return "clicked " + PathOf(target);
	}
	static bool HasCollider(GameObject g)
	{
		Collider c = g.GetComponent<Collider>();
		return (c != null && c.enabled) || g.GetComponent<Collider2D>() != null;
	}
	static bool Contains(GameObject g, Vector3 p)
	{
		Collider c = g.GetComponent<Collider>();
		if (c != null) return c.bounds.Contains(new Vector3(p.x, p.y, c.bounds.center.z));
		return g.GetComponent<Collider2D>().OverlapPoint(new Vector2(p.x, p.y));
	}

	public static string PathOf(GameObject go)
	{
		string p = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
		return "/" + p;
	}

	/// The active objects under a path, with the labels' texts, the animators' numbers and the buttons' handlers.
	public static string Tree(string path)
	{
		var w = new StringWriter();
		IEnumerable<GameObject> tops = string.IsNullOrEmpty(path) ? Engine.Roots.Where(r => r.activeSelf) : new[] { Find(path) }.Where(g => g != null);
		foreach (GameObject top in tops) Print(w, top, 0);
		return w.ToString();
	}
	static void Print(TextWriter w, GameObject go, int depth)
	{
		string line = new string(' ', depth * 2) + go.name;
		UILabel label = go.GetComponent<UILabel>();
		TextMesh mesh = go.GetComponent<TextMesh>();
		string text = label != null && label.enabled ? label.text : mesh != null ? mesh.text : null;
		if (text != null) line += " \"" + text.Replace("\n", "\\n") + "\"";
		Animator animator = go.GetComponent<Animator>();
		var parameters = animator == null ? null : (Dictionary<string, object>)typeof(Animator).GetField("parameters", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(animator);
		if (parameters != null && parameters.Values.OfType<int>().Any())
			line += " {" + string.Join(", ", parameters.Where(p => p.Value is int).Select(p => p.Key + "=" + p.Value)) + "}";
		foreach (Component c in go.GetComponents<Component>())
		{
			FieldInfo f = c.GetType().GetField("functionName");
			if (f != null) line += " [" + c.GetType().Name + ": " + f.GetValue(c) + "]";
		}
		w.WriteLine(line);
		foreach (Transform child in go.transform)
			if (child.gameObject.activeSelf) Print(w, child.gameObject, depth + 1);
	}

	public static void Pause(bool paused)
	{
		foreach (GameObject root in Engine.Roots) root.BroadcastMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
		Frame();
	}

	/// Runs one typed command and returns what it did.
	public static string Execute(string line)
	{
		line = line.Trim();
		int space = line.IndexOf(' ');
		string cmd = space < 0 ? line : line.Substring(0, space);
		string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
		switch (cmd)
		{
			case "": return "";
			case "wait": Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); return "waited " + arg + " s";
			case "tree": return Tree(arg);
			case "click": return Click(arg);
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
				Frame();
				return "pressed " + arg;
			case "answer":
				NativeBridge.Answer(arg);
				Frame();
				return "answered " + arg;
			case "url":
				FacebookCombo.launchUrl = arg;
				Pause(true);
				Pause(false);
				return "opened with " + arg;
			case "pause": Pause(true); return "paused";
			case "resume": Pause(false); return "resumed";
			case "prefs":
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				return File.Exists(file) ? File.ReadAllText(file) : "{}";
			case "quit": Application.Quit(); return "quit";
			default: return "unknown command " + cmd;
		}
	}
}
