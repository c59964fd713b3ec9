// Part of the UnityEngine stand-in: Instantiate, a deep copy of a GameObject hierarchy as Unity makes
// it, and the rules of which fields Unity serializes (what a copy, and a prefab file, carries over).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		// Unity stops serializing nested classes at this depth.
		const int MaxDepth = 7;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyHierarchy(source, null, map);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = position ?? source.transform.position;
			root.transform.localRotation = rotation ?? source.transform.rotation;
			Engine.AddHierarchy(root);
			return map[original];
		}

		// A prefab file that nests another prefab gets a copy of it that stays an asset, under parent.
		internal static GameObject CopyAsset(GameObject source, Transform parent)
		{
			return CopyHierarchy(source, parent, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = Copy(source, parent, map, pairs);
			foreach (var pair in pairs)
				foreach (FieldInfo f in Serialization.Fields(pair.Key.GetType()))
					f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), f.FieldType, map, 0));
			return root;
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(source.name, false) { layer = source.layer, tag = source.tag, activeFlag = source.activeFlag };
			Transform st = source.transform, t = go.transform;
			map[source] = go;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = go.AddComponentQuiet(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st.children)
				Copy(child.gameObject, t, map, pairs);
			return go;
		}

		// A serialized value as the copy gets it: references into the copied hierarchy point at the
		// copies, arrays, lists and serializable classes are copied, null ones come back empty.
		static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object o = value as Object;
				return (object)o != null && map.TryGetValue(o, out Object copy) ? copy : value;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string))
				return value;
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array source = value as Array;
				Array copy = Array.CreateInstance(element, source?.Length ?? 0);
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(CopyValue(source.GetValue(i), element, map, depth + 1), i);
				return copy;
			}
			if (Serialization.IsList(type))
			{
				Type element = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				if (value != null)
					foreach (object item in (IList)value)
						copy.Add(CopyValue(item, element, map, depth + 1));
				return copy;
			}
			if (type.IsValueType && type.Namespace == "UnityEngine")
				return value;
			if (value == null && depth >= MaxDepth)
				return null;
			object result = Serialization.New(type);
			foreach (FieldInfo f in Serialization.Fields(type))
			{
				object fieldValue = value != null ? f.GetValue(value) : f.GetValue(result);
				if (depth < MaxDepth || fieldValue != null)
					f.SetValue(result, CopyValue(fieldValue, f.FieldType, map, depth + 1));
			}
			return result;
		}
	}

	static class Serialization
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

		// The fields Unity serializes on that type and its bases: public ones and [SerializeField]
		// ones, not static, const, readonly or [NonSerialized], of a type Unity can serialize.
		internal static FieldInfo[] Fields(Type type)
		{
			if (fields.TryGetValue(type, out FieldInfo[] found))
				return found;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						&& !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && IsSerializable(f.FieldType))
						list.Add(f);
			found = list.ToArray();
			fields[type] = found;
			return found;
		}

		internal static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		internal static bool IsSerializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
				return true;
			if (type.IsArray || IsList(type))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				return (!type.IsArray || type.GetArrayRank() == 1) && !element.IsArray && !IsList(element) && IsSerializable(element);
			}
			if (type.IsValueType && type.Namespace == "UnityEngine")
				return true;
			return (type.Attributes & TypeAttributes.Serializable) != 0 && !type.IsAbstract && !type.IsGenericType
				&& !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly
				&& !(type.Namespace ?? "").StartsWith("System");
		}

		// A new instance with its field initializers run where it has a parameterless constructor
		// (one that throws, such as an initializer reading a singleton not yet awake, gives none).
		internal static object New(Type type)
		{
			if (type.IsValueType || type.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
			{
				try
				{
					return Activator.CreateInstance(type, true);
				}
				catch (TargetInvocationException)
				{
				}
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
