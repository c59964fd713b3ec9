// Stand-ins for Unity's Application (save folder, quit, level switch), PlayerPrefs (a file in the save
// folder), Random (seeded from GAME_SEED), Debug (to stderr), and the drawing-only statics Gizmos,
// GUI and RenderSettings, which keep their values and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		static readonly List<KeyValuePair<AsyncOperation, string>> pendingLoads = new List<KeyValuePair<AsyncOperation, string>>();
		static string levelName = "";

		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// This is a fixed value: it is always Android, unlike Unity, which reports the platform
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool runInBackground { get; set; }

		// GAME_SAVE_DIR, else save/ in the working directory; created when missing.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		public static string loadedLevelName { get { return levelName; } }

		public static void Quit() { Engine.quitRequested = true; }

		// Destroys at once every root object that DontDestroyOnLoad did not keep; the launch script
		// builds the new scene's objects itself.
		public static void LoadLevel(string name)
		{
			Engine.DestroyScene();
			levelName = name;
		}

		// The same switch, made at the start of the next frame; the operation is done then.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			var op = new AsyncOperation();
			pendingLoads.Add(new KeyValuePair<AsyncOperation, string>(op, levelName));
			return op;
		}

		/// <summary>
		/// The body is empty, so no file is written, unlike Unity, which saves a screenshot under
		/// that name.
		/// </summary>
		public static void CaptureScreenshot(string filename) { }

		internal static void Reset()
		{
			pendingLoads.Clear();
			levelName = "";
		}

		internal static void BeginFrame()
		{
			foreach (var load in pendingLoads.ToArray())
			{
				pendingLoads.Remove(load);
				LoadLevel(load.Value);
				load.Key.done = true;
			}
		}
	}

	public static class PlayerPrefs
	{
		sealed class Data
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Data data;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Data Prefs
		{
			get
			{
				if (data == null)
					data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath)) : new Data();
				return data;
			}
		}

		// Read again from the save folder at the next use.
		internal static void Reload() { data = null; }

		static void Write() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }

		static void Remove(string key)
		{
			Prefs.ints.Remove(key);
			Prefs.floats.Remove(key);
			Prefs.strings.Remove(key);
		}

		/// <summary>
		/// Every Set and DeleteKey writes the whole file at once, while Unity keeps changes in
		/// memory until PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); Prefs.ints[key] = value; Write(); }
		public static void SetFloat(string key, float value) { Remove(key); Prefs.floats[key] = value; Write(); }
		public static void SetString(string key, string value) { Remove(key); Prefs.strings[key] = value; Write(); }

		public static int GetInt(string key, int defaultValue = 0) { return Prefs.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Prefs.strings.TryGetValue(key, out string v) ? v : defaultValue; }

		public static bool HasKey(string key) { return Prefs.ints.ContainsKey(key) || Prefs.floats.ContainsKey(key) || Prefs.strings.ContainsKey(key); }

		public static void DeleteKey(string key) { Remove(key); Write(); }

	}

	public static class Random
	{
		static int seedValue;
		static System.Random rng = Seeded();

		static System.Random Seeded()
		{
			int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out seedValue);
			return new System.Random(seedValue);
		}

		internal static void Reset() { rng = Seeded(); }

		public static int seed
		{
			get { return seedValue; }
			set { seedValue = value; rng = new System.Random(value); }
		}

		public static float value { get { return (float)rng.NextDouble(); } }

		// max is exclusive.
		public static int Range(int min, int max) { return max <= min ? min : min + rng.Next(max - min); }

		/// <summary>
		/// NextDouble never reaches 1, so the result never equals max, unlike Unity's float Range
		/// and Random.value, where both ends are inclusive.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			// Messages print only when GAME_LOG is set to a non-empty value, unlike Unity, which
			// always logs.
			if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_LOG")))
				Console.Error.WriteLine(message);
		}

		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Engine.Report(exception); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void Break() { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static FogMode fogMode { get; set; }
		public static float haloStrength { get; set; }
	}
}

// src names the namespace in a using directive and uses nothing from it.
namespace UnityEngine.UI
{
	static class Namespace { }
}
