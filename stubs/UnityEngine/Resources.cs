// Stand-in for UnityEngine.Resources and TextAsset: assets under the Resources folder (GAME_RESOURCES,
// else Resources/ next to the running assembly), looked up without regard to case as Unity does.
// <path>.prefab.json is a prefab, <path>.txt/.json/.bytes/.csv/.xml a TextAsset; a missing asset
// comes back as a blank placeholder named after the path (a script type comes back null).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string content = "";
		byte[] data = new byte[0];

		internal TextAsset() { }

		internal TextAsset(string name, string file)
		{
			this.name = name;
			data = File.ReadAllBytes(file);
			content = File.ReadAllText(file);
		}

		public string text { get { return content; } }
		public byte[] bytes { get { return data; } }

		public override string ToString() { return content; }
	}

	public static class Resources
	{
		static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
		const string PrefabExtension = ".prefab.json";

		// Lower-case path relative to the root (with extension) -> file.
		static Dictionary<string, string> index;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void Reset()
		{
			index = null;
			cache.Clear();
		}

		static string Root
		{
			get
			{
				string root = Environment.GetEnvironmentVariable("GAME_RESOURCES");
				return string.IsNullOrEmpty(root) ? Path.Combine(AppContext.BaseDirectory, "Resources") : root;
			}
		}

		static Dictionary<string, string> Index
		{
			get
			{
				if (index != null)
					return index;
				index = new Dictionary<string, string>();
				string root = Root;
				if (Directory.Exists(root))
					foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
						index[Path.GetRelativePath(root, file).Replace('\\', '/').ToLowerInvariant()] = file;
				return index;
			}
		}

		static string Key(string path) { return path.Trim().Replace('\\', '/').Trim('/').ToLowerInvariant(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = Key(path);
			Object asset = LoadFile(key);
			if (asset != null)
			{
				if (systemTypeInstance.IsInstanceOfType(asset))
					return asset;
				if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
					return go.GetComponent(systemTypeInstance);
				return null;
			}
			if (typeof(Component).IsAssignableFrom(systemTypeInstance))
				return null;
			return Placeholder(key, path, systemTypeInstance);
		}

		// The assets of that type in the folder and its subfolders, in path order.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = Key(path);
			var keys = new SortedSet<string>(StringComparer.Ordinal);
			foreach (string file in Index.Keys)
			{
				if (folder.Length > 0 && !file.StartsWith(folder + "/"))
					continue;
				string key = AssetKey(file);
				if (key != null)
					keys.Add(key);
			}
			var found = new List<T>();
			foreach (string key in keys)
			{
				Object asset = LoadFile(key);
				if (asset is T t)
					found.Add(t);
				else if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) && go.GetComponent(typeof(T)) is T c)
					found.Add(c);
			}
			return found.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload) { }

		static string AssetKey(string file)
		{
			if (file.EndsWith(PrefabExtension))
				return file.Substring(0, file.Length - PrefabExtension.Length);
			foreach (string ext in TextExtensions)
				if (file.EndsWith(ext))
					return file.Substring(0, file.Length - ext.Length);
			return null;
		}

		// The prefab or TextAsset at that path, loaded once; null when there is no such file.
		static Object LoadFile(string key)
		{
			if (cache.TryGetValue(key, out Object asset))
				return asset;
			if (Index.TryGetValue(key + PrefabExtension, out string file))
				asset = Prefab.Load(key, file);
			else
				foreach (string ext in TextExtensions)
					if (Index.TryGetValue(key + ext, out file))
					{
						asset = new TextAsset(Path.GetFileNameWithoutExtension(file), file);
						break;
					}
			cache[key] = asset;
			return asset;
		}

		// A blank asset named after the path's last part; for an untyped load, its kind is guessed
		// from the path.
		static Object Placeholder(string key, string path, Type type)
		{
			if (type == typeof(Object))
			{
				if (key.Contains("sound") || key.Contains("music") || key.Contains("voice"))
					type = typeof(AudioClip);
				else if (key.Contains("texture"))
					type = typeof(Texture2D);
				else if (key.Contains("material"))
					type = typeof(Material);
				else
					type = typeof(GameObject);
			}
			string cacheKey = key + "|" + type.FullName;
			if (cache.TryGetValue(cacheKey, out Object asset))
				return asset;
			string name = path.Trim().Replace('\\', '/').TrimEnd('/');
			name = name.Substring(name.LastIndexOf('/') + 1);
			if (type == typeof(GameObject))
				asset = new GameObject(name, false);
			else if (!type.IsAbstract)
			{
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
			}
			cache[cacheKey] = asset;
			return asset;
		}
	}
}
