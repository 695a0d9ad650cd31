// Stand-in for Unity's UnityEngine.SceneManagement (the engine is not here). Scene files don't exist: a scene's content
// is whatever the program registered under its name (Engine.RegisterScene), built when the scene loads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene : IEquatable<Scene>
	{
		internal int _handle;
		public int handle { get { return _handle; } }
		internal SceneManager.SceneData Data { get { return SceneManager.Data(_handle); } }
		public string name { get { return Data?.Name; } }
		/// <summary>
		/// This stub builds the path from the name under Assets/Scenes, while Unity returns the
		/// path of the scene asset that was actually loaded, wherever it lies.
		/// </summary>
		public string path { get { return Data == null ? null : "Assets/Scenes/" + Data.Name + ".unity"; } }
		public bool isLoaded { get { return Data != null && Data.Loaded; } }
		public bool IsValid() { return Data != null; }
		public GameObject[] GetRootGameObjects()
		{
			int h = _handle;
			return Engine.LiveObjects().Where(g => g.transform.parent == null && g._scene._handle == h).ToArray();
		}
		public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
		public bool Equals(Scene other) { return _handle == other._handle; }
		public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
		public override int GetHashCode() { return _handle; }
		public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle; }
		public static bool operator !=(Scene a, Scene b) { return a._handle != b._handle; }
	}

	public static class SceneManager
	{
		internal sealed class SceneData { public string Name; public bool Loaded; public int Handle; }

		static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
		static readonly List<string> _buildOrder = new List<string>();
		static readonly Dictionary<int, SceneData> _scenes = new Dictionary<int, SceneData>();
		static readonly List<SceneData> _loaded = new List<SceneData>();
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> _pending = new List<(string, LoadSceneMode, AsyncOperation)>();
		static int _nextHandle = 1;
		static Scene _active, _ddol, _building;
		static bool _isBuilding;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		internal static void Register(string name, Action build)
		{
			if (!_builders.ContainsKey(name)) _buildOrder.Add(name);
			_builders[name] = build;
		}
		internal static SceneData Data(int handle) { return _scenes.TryGetValue(handle, out SceneData d) ? d : null; }

		static Scene NewScene(string name)
		{
			var d = new SceneData { Name = name, Loaded = true, Handle = _nextHandle++ };
			_scenes[d.Handle] = d;
			_loaded.Add(d);
			return new Scene { _handle = d.Handle };
		}

		internal static Scene SceneForNewObjects
		{
			get
			{
				if (_isBuilding) return _building;
				if (!_active.IsValid()) _active = NewScene("Untitled");
				return _active;
			}
		}
		internal static Scene DontDestroyScene
		{
			get
			{
				if (!_ddol.IsValid())
				{
					_ddol = NewScene("DontDestroyOnLoad");
					_loaded.Remove(Data(_ddol._handle));
				}
				return _ddol;
			}
		}

		public static int sceneCount { get { return _loaded.Count; } }
		public static Scene GetActiveScene() { return SceneForNewObjects; }
		public static Scene GetSceneAt(int index) { return new Scene { _handle = _loaded[index].Handle }; }
		public static Scene GetSceneByName(string name)
		{
			SceneData d = _loaded.FirstOrDefault(s => s.Name == name);
			return d == null ? default : new Scene { _handle = d.Handle };
		}
		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (go.transform.parent != null) { Debug.LogError("Gameobject is not a root in a scene"); return; }
			if (scene.isLoaded) go._scene = scene;
		}

		static bool Known(string name)
		{
			// Only a registered scene name is accepted here, while Unity's LoadScene and
			// LoadSceneAsync also take a scene path.
			if (name != null && _builders.ContainsKey(name)) return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return false;
		}

		/// <summary>Loads the scene on the next frame, as Unity does.</summary>
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (Known(sceneName)) _pending.Add((sceneName, mode, null));
		}
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!Known(sceneName)) return null;
			var op = new AsyncOperation { progress = 0f };
			_pending.Add((sceneName, mode, op));
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			// Any loaded scene can be unloaded in this stub, even the last one, while Unity
			// refuses to unload the last loaded scene, logs an error and returns null.
			if (!scene.isLoaded) { Debug.LogError("Scene to unload is invalid"); return null; }
			var op = new AsyncOperation();
			_pending.Add((null, (LoadSceneMode)scene._handle, op));
			return op;
		}

		/// <summary>Called by the frame loop: carries out the loads and unloads asked for before this frame.</summary>
		internal static void ProcessPending()
		{
			foreach (var p in _pending.ToList())
			{
				if (p.op != null && !p.op.allowSceneActivation) { p.op.progress = 0.9f; continue; }
				_pending.Remove(p);
				if (p.name == null) Unload(Data((int)p.mode));
				else Load(p.name, p.mode);
				p.op?.Complete();
			}
		}

		static void Unload(SceneData d)
		{
			if (d == null || !d.Loaded) return;
			var s = new Scene { _handle = d.Handle };
			Engine.DestroyAllIn(s);
			d.Loaded = false;
			_loaded.Remove(d);
			if (_active == s) _active = _loaded.Count > 0 ? new Scene { _handle = _loaded[0].Handle } : default;
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData d in _loaded.ToList()) Unload(d);
			Scene scene = NewScene(name);
			if (mode == LoadSceneMode.Single)
			{
				_active = scene;
			}
			_building = scene;
			_isBuilding = true;
			try { Engine.Build(_builders[name]); }
			finally { _isBuilding = false; }
			sceneLoaded?.Invoke(scene, mode);
		}

		internal static void ResetScenes()
		{
			_scenes.Clear();
			_loaded.Clear();
			_pending.Clear();
			_active = _ddol = _building = default;
			_isBuilding = false;
		}
	}
}
