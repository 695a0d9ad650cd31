// Part of the Unity engine stand-in: finds and calls message methods (Awake, Update, SendMessage targets, ...) by name,
// private ones included, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> _plain = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The parameterless method of that name, declared on the type or a base type, or null.</summary>
		internal static MethodInfo Plain(Type type, string name)
		{
			if (_plain.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(Flags))
					if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethod) { m = mi; break; }
			if (m != null && m.DeclaringType.Assembly == typeof(Messages).Assembly && m.IsAssembly) m = null;
			_plain[(type, name)] = m;
			return m;
		}

		/// <summary>A method of that name taking the value (or nothing, as Unity falls back to).</summary>
		internal static MethodInfo Find(Type type, string name, object value)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(Flags))
				{
					if (mi.Name != name || mi.IsGenericMethod) continue;
					ParameterInfo[] ps = mi.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return mi;
				}
			return Plain(type, name);
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		/// <summary>Calls a message method if the object has one; an IEnumerator result runs as a coroutine.</summary>
		internal static void Send(object target, string name)
		{
			MethodInfo m = Plain(target.GetType(), name);
			if (m == null) return;
			object r = Call(target, m, null);
			if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
		}
	}
}
