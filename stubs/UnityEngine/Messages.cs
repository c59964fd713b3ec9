// Part of the UnityEngine stand-in: calls a behaviour's messages (Awake, Update, OnClick ...) by name,
// public or not, found on the most-derived type up through its bases and cached per type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		// The methods of that name with at most one parameter, most-derived type first.
		static MethodInfo[] Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found))
				return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(Flags))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
						list.Add(mi);
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(Type type, string name) { return Find(type, name).Length > 0; }

		// Calls the message with the argument if it takes one (a method without parameters is called
		// without it) and returns its result; an exception it throws is reported and swallowed.
		internal static object Call(MonoBehaviour target, string name, object arg = null)
		{
			return Call(target, name, arg, out bool found);
		}

		internal static object Call(MonoBehaviour target, string name, object arg, out bool found)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			found = methods.Length > 0;
			MethodInfo pick = null;
			foreach (MethodInfo mi in methods)
			{
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg))
				{
					pick = mi;
					break;
				}
				if (pick == null && (ps.Length == 0 || arg == null))
					pick = mi;
			}
			if (pick == null)
			{
				if (found)
					Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name);
				return null;
			}
			object[] args = null;
			ParameterInfo[] parameters = pick.GetParameters();
			if (parameters.Length == 1)
			{
				Type pt = parameters[0].ParameterType;
				args = new object[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				return pick.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Engine.Report(e.InnerException ?? e);
				return null;
			}
		}
	}
}
