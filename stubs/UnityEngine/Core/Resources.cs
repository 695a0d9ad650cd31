// Stand-in for Unity's UnityEngine.Resources (the engine is not here). There are no asset files: a resource is whatever
// the program registered under that path (Engine.RegisterResource), built once as a prefab when first loaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Func<Object>> _builders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> _built = new Dictionary<string, Object>();

		internal static void Register(string path, Func<Object> build) { _builders[path] = build; _built.Remove(path); }
		internal static void ResetCache() { _built.Clear(); }

		static Object Get(string path)
		{
			if (_built.TryGetValue(path, out Object o) && o) return o;
			if (!_builders.TryGetValue(path, out Func<Object> build)) return null;
			return _built[path] = Engine.BuildPrefab(build);
		}

		static Object As(Object o, Type type)
		{
			if (o == null || type.IsInstanceOfType(o)) return o;
			if (o is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
			return null;
		}

		public static Object Load(string path) { return Get(path); }
		public static T Load<T>(string path) where T : Object { return (T)As(Get(path), typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance) { return As(Get(path), systemTypeInstance); }
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string prefix = path.TrimEnd('/');
			return _builders.Keys.Where(k => prefix.Length == 0 || k == prefix || k.StartsWith(prefix + "/")).OrderBy(k => k)
				.Select(k => As(Get(k), systemTypeInstance)).Where(o => o != null).ToArray();
		}
	}
}
