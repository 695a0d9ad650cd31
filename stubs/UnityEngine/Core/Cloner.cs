// Part of the Unity engine stand-in: what Instantiate does. A GameObject (or a component's GameObject) is copied with
// its whole tree; each component gets a new instance whose serialized fields (public or [SerializeField], of types Unity
// serializes) are copied, and references into the copied tree point into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly StandIn = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var map0 = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				Object copy = (Object)CopyObject(original, map0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			bool live = Engine.CreatingLiveObjects;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(srcGo, map, live);
			root.name = srcGo.name + "(Clone)";
			Transform rt = root.transform;
			if (live)
			{
				root._scene = SceneManagement.SceneManager.SceneForNewObjects;
				foreach (GameObject g in root.Descendants(true)) Engine.Register(g);
			}
			if (parent != null)
			{
				rt._parent = parent;
				parent._children.Add(rt);
				// Only world position and rotation are carried over here; Unity's world-space
				// Instantiate under a parent keeps the world scale as well.
				if (worldPositionStays)
				{
					rt.position = srcGo.transform.position;
					rt.rotation = srcGo.transform.rotation;
				}
			}
			if (position.HasValue) rt.position = position.Value;
			if (rotation.HasValue) rt.rotation = rotation.Value;
			Engine.WakeTree(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, bool live)
		{
			var pairs = new List<(Component from, Component to)>();
			GameObject root = Shell(src, map, live, pairs);
			foreach (var (from, to) in pairs) CopyFields(from, to, map);
			return root;
		}

		static GameObject Shell(GameObject src, Dictionary<object, object> map, bool live, List<(Component, Component)> pairs)
		{
			var t = (Transform)Activator.CreateInstance(src.transform.GetType(), true);
			var go = new GameObject(src.name, live, t) { tag = src.tag, layer = src.layer };
			go._activeSelf = src.activeSelf;
			map[src] = go;
			map[src.transform] = t;
			pairs.Add((src.transform, t));
			foreach (Component c in src._components.Skip(1))
			{
				if (c._destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AddInternal(copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (Transform child in src.transform._children)
			{
				GameObject cg = Shell(child.gameObject, map, live, pairs);
				cg.transform._parent = t;
				t._children.Add(cg.transform);
			}
			return go;
		}

		/// <summary>The fields Unity would serialize: for the stand-in's own types every field not marked [NonSerialized];
		/// for the game's types public or [SerializeField] fields that are not static, readonly or [NonSerialized].</summary>
		static FieldInfo[] SerializedFields(Type type)
		{
			if (_fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsNotSerialized || f.IsLiteral) continue;
					if (t.Assembly == StandIn) { if (!f.IsInitOnly) list.Add(f); continue; }
					if (f.IsInitOnly || f.IsDefined(typeof(CompilerGeneratedAttribute))) continue;
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)) list.Add(f);
				}
			return _fieldCache[type] = list.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.Assembly == StandIn) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			return t.IsSerializable && !t.IsGenericType || t.IsValueType && t.Namespace == "UnityEngine";
		}

		/// <summary>Unity's serializer leaves no serialized string, array, List or [Serializable] class null: a new
		/// component or asset of the game's gets empty ones, as it would have from its (empty) serialized data.</summary>
		internal static void FillSerialized(object o, int depth = 0)
		{
			if (depth > 7 || o.GetType().Assembly == StandIn) return;
			foreach (FieldInfo f in SerializedFields(o.GetType()))
			{
				if (f.DeclaringType.Assembly == StandIn || f.GetValue(o) != null) continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
				else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					v = Activator.CreateInstance(t);
					FillSerialized(v, depth + 1);
				}
				if (v != null) f.SetValue(o, v);
			}
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map, f.DeclaringType.Assembly == StandIn));
		}

		static object CopyValue(object value, Dictionary<object, object> map, bool standIn)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out object m) ? m : o;
				case string _: return value;
				case Delegate d:
					if (d.Target is Object target && map.TryGetValue(target, out object mapped) && d.GetInvocationList().Length == 1)
						return Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
					if (d.Target is Events.ArgumentCall call)
						return Delegate.CreateDelegate(d.GetType(), CopyObject(call, map), d.Method);
					return d;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum) return value;
			if (t.IsArray)
			{
				var src = (Array)value;
				Array arr = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), map, standIn), i);
				return arr;
			}
			if (value is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CopyValue(item, map, standIn));
				return copy;
			}
			if (value is IDictionary dict && t.IsGenericType)
			{
				var copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, map, standIn);
				return copy;
			}
			if (!standIn && !Serializable(t)) return null;
			return CopyObject(value, map);
		}

		/// <summary>A new instance of the value's type (its constructor runs, as Unity's does) with the serialized fields copied.</summary>
		static object CopyObject(object value, Dictionary<object, object> map)
		{
			Type t = value.GetType();
			object copy;
			if (t.IsValueType) copy = value;
			else
			{
				try { copy = Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
			}
			map[value] = copy;
			CopyFields(value, copy, map);
			return copy;
		}
	}
}
