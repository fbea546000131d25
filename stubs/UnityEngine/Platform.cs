// Stand-in for Unity's platform services (Debug, PlayerPrefs, Application, Screen, Handheld, Shader) — Unity engine,
// not on this machine. PlayerPrefs live in `PlayerPrefs.json` in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	/// Each value is kept as its type letter and text ("i:3", "f:0.5", "s:abc"); the file is written on every change.
	public static class PlayerPrefs
	{
		static string file;
		static Dictionary<string, string> store;

		static Dictionary<string, string> Store
		{
			get
			{
				string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (f != file)
				{
					file = f;
					store = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
				}
				return store;
			}
		}

		static string Get(string key, char type)
		{
			string v;
			return Store.TryGetValue(key, out v) && v[0] == type ? v.Substring(2) : null;
		}
		static void Set(string key, char type, string value) { Store[key] = type + ":" + value; Save(); }

		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
		public static bool HasKey(string key) { return Store.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Store.Remove(key)) Save(); }
		public static void DeleteAll() { Store.Clear(); Save(); }
		public static void Save() { var s = Store; File.WriteAllText(file, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true })); }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// Set by the player: Quit ends it, LoadLevel builds the scene.
		public static Action onQuit;
		public static Action<int> onLoadLevel;

		/// The GLOBLINS_DATA setting, else `globlins-data` under the current folder; created when missing.
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GLOBLINS_DATA");
				p = Path.GetFullPath(string.IsNullOrEmpty(p) ? "globlins-data" : p);
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// Reachable; only tests set it, to play a device without a connection.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isPlaying { get { return true; } }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { if (onQuit != null) onQuit(); }
		public static void LoadLevel(int index) { if (onLoadLevel != null) onLoadLevel(index); }
	}

	/// An Android phone held in landscape; the host may change the size.
	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Movie: " + path);
			return true;
		}
	}

	public class Shader : Object
	{
		public static void WarmupAllShaders() { }
	}
}
