// Part of the UnityEngine stand-in: reads a prefab file (Resources/<path>.prefab.json, format in
// DESIGN.md) into a prefab asset, a GameObject hierarchy outside the scene whose components' fields
// are set from the file. "#a/b" names an object inside the same prefab, "@path" another resource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	static class Prefab
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static Dictionary<string, Type> componentTypes;

		sealed class Context
		{
			public string path;
			public GameObject root;
		}

		// A file that is not a prefab is reported and gives no asset.
		internal static GameObject Load(string path, string file)
		{
			var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options))
				{
					var ctx = new Context { path = path };
					var pending = new List<KeyValuePair<object, JsonElement>>();
					ctx.root = Build(doc.RootElement, null, Path.GetFileName(file).Replace(".prefab.json", ""), pending, ctx);
					foreach (var p in pending)
						SetMembers(p.Key, p.Value, ctx);
					return ctx.root;
				}
			}
			catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
			{
				Console.Error.WriteLine("Prefab " + path + ": " + e.Message);
				return null;
			}
		}

		static GameObject Build(JsonElement json, Transform parent, string defaultName, List<KeyValuePair<object, JsonElement>> pending, Context ctx)
		{
			JsonElement v;
			GameObject go;
			// {"prefab": "path", ...}: a copy of that prefab here, as a scene holds prefab instances;
			// the rest of the node changes the copy.
			if (json.TryGetProperty("prefab", out v))
			{
				GameObject nested = Resources.Load(v.GetString()) as GameObject;
				if (nested == null)
					throw new FormatException("no prefab " + v.GetString());
				go = Cloner.CopyAsset(nested, parent);
				if (json.TryGetProperty("name", out v))
					go.name = v.GetString();
				parent = null;
			}
			else
				go = new GameObject(json.TryGetProperty("name", out v) ? v.GetString() : defaultName, false);
			if (json.TryGetProperty("layer", out v))
				go.layer = v.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(v.GetString()) : v.GetInt32();
			if (json.TryGetProperty("active", out v))
				go.activeFlag = v.GetBoolean();
			if (json.TryGetProperty("tag", out v))
				go.tag = v.GetString();
			Transform t = go.transform;
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			if (json.TryGetProperty("position", out v))
				t.localPosition = (Vector3)Convert(v, typeof(Vector3), ctx);
			if (json.TryGetProperty("rotation", out v))
				t.localRotation = (Quaternion)Convert(v, typeof(Quaternion), ctx);
			if (json.TryGetProperty("scale", out v))
				t.localScale = (Vector3)Convert(v, typeof(Vector3), ctx);
			if (json.TryGetProperty("components", out v))
				foreach (JsonProperty p in v.EnumerateObject())
				{
					Type type = FindComponentType(p.Name);
					if (type == null)
					{
						Console.Error.WriteLine("Prefab " + ctx.path + ": no component type " + p.Name);
						continue;
					}
					// Only the first type a RequireComponent names is added here, while Unity adds
					// each of the types it names.
					foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
						if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null)
							go.AddComponentQuiet(req.m_Type0);
					// A component a RequireComponent added already is the one the file sets.
					Component c = go.components.Find(x => x.GetType() == type) ?? go.AddComponentQuiet(type);
					pending.Add(new KeyValuePair<object, JsonElement>(c, p.Value));
				}
			if (json.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray())
					Build(child, t, "GameObject", pending, ctx);
			return go;
		}

		// A component type by its simple or full name among the loaded assemblies, the game's first.
		static Type FindComponentType(string name)
		{
			if (componentTypes == null || !componentTypes.ContainsKey(name))
			{
				componentTypes = new Dictionary<string, Type>();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
					foreach (Type t in types)
					{
						if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
							continue;
						componentTypes[t.FullName] = t;
						if (!componentTypes.TryGetValue(t.Name, out Type other) || (t.Namespace == null && other.Namespace != null))
							componentTypes[t.Name] = t;
					}
				}
			}
			componentTypes.TryGetValue(name, out Type found);
			return found;
		}

		// Sets fields Unity serializes (public or [SerializeField]) and public settable properties by name.
		static void SetMembers(object target, JsonElement json, Context ctx)
		{
			Type type = target.GetType();
			foreach (JsonProperty p in json.EnumerateObject())
			{
				FieldInfo f = FindField(type, p.Name);
				// Public settable properties are set from the file too, while Unity's serializer
				// fills only fields.
				PropertyInfo prop = f == null ? type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public) : null;
				try
				{
					if (f != null)
						f.SetValue(target, Convert(p.Value, f.FieldType, ctx));
					else if (prop != null && prop.CanWrite && prop.GetSetMethod() != null)
						prop.SetValue(target, Convert(p.Value, prop.PropertyType, ctx));
					else
						Console.Error.WriteLine("Prefab " + ctx.path + ": " + type.Name + " has no member " + p.Name);
				}
				catch (Exception e) when (!(e is TargetInvocationException))
				{
					Console.Error.WriteLine("Prefab " + ctx.path + ": " + type.Name + "." + p.Name + ": " + e.Message);
				}
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
				// A public field marked NonSerialized is still set here, though Unity does not
				// serialize it.
				if (f != null && !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
					return f;
			}
			return null;
		}

		static float[] Numbers(JsonElement json)
		{
			return json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
		}

		static object Convert(JsonElement json, Type type, Context ctx)
		{
			if (json.ValueKind == JsonValueKind.Null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string))
				return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
			if (type == typeof(bool))
				return json.GetBoolean();
			if (type.IsEnum)
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString(), true) : Enum.ToObject(type, json.GetInt64());
			if (type.IsPrimitive)
				return System.Convert.ChangeType(json.ValueKind == JsonValueKind.String ? json.GetString() : (object)json.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(type))
				return Reference(json.GetString(), type, ctx);
			if (json.ValueKind == JsonValueKind.Array)
			{
				if (type == typeof(Vector2)) { float[] n = Numbers(json); return new Vector2(n[0], n[1]); }
				if (type == typeof(Vector3)) { float[] n = Numbers(json); return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f); }
				if (type == typeof(Vector4)) { float[] n = Numbers(json); return new Vector4(n[0], n[1], n[2], n[3]); }
				if (type == typeof(Rect)) { float[] n = Numbers(json); return new Rect(n[0], n[1], n[2], n[3]); }
				if (type == typeof(Color)) { float[] n = Numbers(json); return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f); }
				if (type == typeof(Quaternion))
				{
					float[] n = Numbers(json);
					return n.Length == 4 ? new Quaternion(n[0], n[1], n[2], n[3]) : Quaternion.Euler(n[0], n[1], n[2]);
				}
				if (type.IsArray)
				{
					Type element = type.GetElementType();
					Array array = Array.CreateInstance(element, json.GetArrayLength());
					int i = 0;
					foreach (JsonElement e in json.EnumerateArray())
						array.SetValue(Convert(e, element, ctx), i++);
					return array;
				}
				if (Serialization.IsList(type))
				{
					IList list = (IList)Activator.CreateInstance(type);
					foreach (JsonElement e in json.EnumerateArray())
						list.Add(Convert(e, type.GetGenericArguments()[0], ctx));
					return list;
				}
			}
			if (type == typeof(LayerMask))
				return (LayerMask)json.GetInt32();
			if (json.ValueKind == JsonValueKind.Object)
			{
				object value = Serialization.New(type);
				SetMembers(value, json, ctx);
				return value;
			}
			throw new FormatException("can't read " + json.GetRawText() + " as " + type.Name);
		}

		// "#a/b" (or "#" for the root): the object at that path in this prefab; "@path": a resource.
		// Either is given as the field's type: GameObject, Transform or a component of the object.
		static Object Reference(string value, Type type, Context ctx)
		{
			if (value.StartsWith("@"))
				return Resources.Load(value.Substring(1), type);
			if (!value.StartsWith("#"))
				throw new FormatException("a reference is \"#path\" or \"@path\", not \"" + value + "\"");
			string path = value.Substring(1).Trim('/');
			Transform t = path.Length == 0 ? ctx.root.transform : ctx.root.transform.Find(path);
			if (t == null)
				throw new FormatException("no object " + value + " in the prefab");
			if (type.IsInstanceOfType(t.gameObject))
				return t.gameObject;
			Component c = t.gameObject.GetComponent(type);
			if (c == null)
				throw new FormatException(value + " has no " + type.Name);
			return c;
		}
	}
}
