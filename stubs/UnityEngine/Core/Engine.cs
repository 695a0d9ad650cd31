// Part of the Unity engine stand-in, not a Unity API: the host side that Unity's player would be. It keeps the live
// objects and runs the frame loop (Engine.Step runs one frame), and lets the start program and tests register scenes
// and resources, set input, and wipe the world.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Seconds of game time one frame lasts (60 frames a second).</summary>
		public static float FrameDelta = 1f / 60f;
		public static bool QuitRequested { get; internal set; }
		public static readonly List<string> OpenedUrls = new List<string>();

		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<(Object obj, float time)> _pendingDestroys = new List<(Object, float)>();
		static int _prefabDepth, _deferWake;
		internal static int UpdatePass;

		internal static bool CreatingLiveObjects { get { return _prefabDepth == 0; } }

		/// <summary>Runs a builder whose objects are prefabs: not live, never woken, only copied by Instantiate.</summary>
		internal static T BuildPrefab<T>(Func<T> build)
		{
			_prefabDepth++;
			try { return build(); }
			finally { _prefabDepth--; }
		}

		/// <summary>Builds objects as a scene file would hold them: nothing is woken until the builder is done, so fields
		/// set after AddComponent are in place by Awake; then every live object that is not awake yet is woken.</summary>
		public static void Build(Action build)
		{
			_deferWake++;
			try { build(); }
			finally { _deferWake--; }
			if (_deferWake == 0)
				foreach (GameObject g in LiveObjects().Where(g => g.transform.parent == null)) WakeTree(g);
		}

		public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }
		public static void RegisterResource(string path, Func<Object> build) { Resources.Register(path, build); }
		public static void SetDataFolders(string persistentDataPath, string streamingAssetsPath)
		{
			Application.persistentDataPath = persistentDataPath;
			Application.streamingAssetsPath = streamingAssetsPath;
			PlayerPrefs.Reload();
		}

		/// <summary>Host input: holds or releases a key (or mouse / joystick button), or sets a named axis.</summary>
		public static void SetKey(KeyCode key, bool down) { Input.Set(key, down); }
		public static void SetAxis(string axisName, float value) { Input.SetAxis(axisName, value); }

		internal static void Register(GameObject go) { _objects.Add(go); }
		internal static IEnumerable<GameObject> LiveObjects() { return _objects.Where(g => !g._destroyed).ToList(); }

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject g in LiveObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g._components.ToArray())
					if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// ---- lifecycle ----

		internal static void ComponentAdded(Component c)
		{
			if (_deferWake == 0 && c.gameObject.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c)
		{
			if (c._destroyed) return;
			if (!c._awoken)
			{
				c._awoken = true;
				c.EngineAwake();
				if (c is MonoBehaviour) Messages.Send(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !b._enableCalled && !c._destroyed && c.gameObject.activeInHierarchy)
			{
				b._enableCalled = true;
				b.EngineEnable();
				if (b is MonoBehaviour) Messages.Send(b, "OnEnable");
			}
		}

		static void Sleep(Component c)
		{
			if (c is Behaviour b) Disable(b);
			if (c is MonoBehaviour mb) mb.StopAllCoroutines();
		}

		static void Disable(Behaviour b)
		{
			if (!b._enableCalled) return;
			b._enableCalled = false;
			if (b is MonoBehaviour) Messages.Send(b, "OnDisable");
		}

		internal static List<(GameObject go, bool active)> ActiveStates(GameObject root)
		{
			return root.Descendants(true).Select(g => (g, g.activeInHierarchy)).ToList();
		}

		internal static void ApplyActivation(List<(GameObject go, bool active)> before)
		{
			if (_deferWake > 0) return;
			foreach (var (go, was) in before)
			{
				if (!go._live || go._destroyed) continue;
				bool now = go.activeInHierarchy;
				if (now == was) continue;
				foreach (Component c in go._components.ToArray())
				{
					if (now) Wake(c); else Sleep(c);
					if (now != go.activeInHierarchy) break;
				}
			}
		}

		/// <summary>Wakes a freshly copied or built tree, as Instantiate and scene loading do.</summary>
		internal static void WakeTree(GameObject root)
		{
			if (_deferWake > 0 || !root._live) return;
			foreach (GameObject g in root.Descendants(false).ToList())
				foreach (Component c in g._components.ToArray())
					if (g.activeInHierarchy) Wake(c);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			GameObject go = b.gameObject;
			if (go == null || !go._live || !go.activeInHierarchy || _deferWake > 0) return;
			if (b.enabled) Wake(b);
			else Disable(b);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			_pendingDestroys.Add((obj, t > 0f ? Time.time + t : float.NegativeInfinity));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			if (obj is GameObject go)
			{
				List<GameObject> tree = go.Descendants(true).ToList();
				if (go._live)
					foreach (GameObject g in tree)
						foreach (Component c in g._components.ToArray()) Sleep(c);
				tree.Reverse();
				foreach (GameObject g in tree)
				{
					foreach (Component c in g._components.ToArray())
					{
						if (g._live && c._awoken && c is MonoBehaviour) Messages.Send(c, "OnDestroy");
						c.OnDestroyedByEngine();
					}
					g._destroyed = true;
					_objects.Remove(g);
				}
				Transform t = go.transform;
				if (t._parent != null) t._parent._children.Remove(t);
				t._parent = null;
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
				if (comp.gameObject._live)
				{
					Sleep(comp);
					if (comp._awoken && comp is MonoBehaviour) Messages.Send(comp, "OnDestroy");
				}
				comp.OnDestroyedByEngine();
				comp.gameObject._components.Remove(comp);
			}
			else obj.OnDestroyedByEngine();
		}

		internal static void DestroyAllIn(Scene scene)
		{
			foreach (GameObject g in LiveObjects().Where(g => g.transform.parent == null && g._scene == scene).ToList())
				DestroyNow(g);
		}

		// ---- the frame ----

		internal sealed class PendingInvoke
		{
			public readonly string Method;
			public float Due;
			public readonly float Repeat;
			public PendingInvoke(string method, float due, float repeat) { Method = method; Due = due; Repeat = repeat; }
		}

		static IEnumerable<MonoBehaviour> Behaviours(bool mustBeEnabled)
		{
			foreach (GameObject g in LiveObjects())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g._components.ToArray())
					if (c is MonoBehaviour mb && !mb._destroyed && (!mustBeEnabled || mb.enabled)) yield return mb;
			}
		}

		/// <summary>Sends a frame message to every started, active and enabled behaviour.</summary>
		static void Each(string message)
		{
			foreach (MonoBehaviour mb in Behaviours(true).ToList())
				if (!mb._destroyed && mb.isActiveAndEnabled && mb._started) Messages.Send(mb, message);
		}

		/// <summary>Runs an engine hook on every component of an active object that is not a disabled behaviour.</summary>
		static void EachComponent(Action<Component> hook)
		{
			foreach (GameObject g in LiveObjects())
				if (g.activeInHierarchy)
					foreach (Component c in g._components.ToArray())
						if (!c._destroyed && (!(c is Behaviour b) || b.enabled)) hook(c);
		}

		static void RunCoroutines(Coroutine.Phase phase)
		{
			foreach (MonoBehaviour mb in Behaviours(false).ToList())
				foreach (Coroutine c in mb._coroutines.ToArray())
					if (!c._done && mb && mb.gameObject.activeInHierarchy && c.Ready(phase)) c.Advance();
		}

		static void CallStarts()
		{
			foreach (MonoBehaviour mb in Behaviours(true).ToList())
				if (!mb._started && mb.isActiveAndEnabled && !mb._destroyed)
				{
					mb._started = true;
					Messages.Send(mb, "Start");
				}
		}

		/// <summary>Runs one frame: pending scene loads, Start, the fixed steps, Update, coroutines, Invoke, the
		/// engine's own components, LateUpdate, end of frame, and the destroys that are due.</summary>
		public static void Step()
		{
			SceneManager.ProcessPending();
			Time.BeginFrame(FrameDelta);
			CallStarts();
			while (Time._fixedTime + Time.fixedDeltaTime <= Time._time && Time.timeScale > 0f)
			{
				Time.BeginFixedStep();
				Each("FixedUpdate");
				EachComponent(c => c.EngineFixedUpdate());
				RunCoroutines(Coroutine.Phase.Fixed);
				Time.EndFixedStep();
			}
			UpdatePass++;
			Each("Update");
			RunCoroutines(Coroutine.Phase.Update);
			RunInvokes();
			EachComponent(c => c.EngineUpdate());
			Each("LateUpdate");
			RunCoroutines(Coroutine.Phase.EndOfFrame);
			foreach (var d in _pendingDestroys.ToList())
				if (d.time <= Time.time)
				{
					_pendingDestroys.Remove(d);
					if (!d.obj._destroyed) DestroyNow(d.obj);
				}
			Input.EndFrame();
		}

		static void RunInvokes()
		{
			foreach (GameObject g in LiveObjects())
				foreach (Component c in g._components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb._invokes.Count == 0) continue;
					foreach (PendingInvoke inv in mb._invokes.ToArray())
					{
						if (inv.Due > Time.time || mb._destroyed) continue;
						if (inv.Repeat > 0f) inv.Due += inv.Repeat; else mb._invokes.Remove(inv);
						var m = Messages.Plain(mb.GetType(), inv.Method);
						if (m == null) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.Method + " couldn't be called.");
						else Messages.Call(mb, m, null);
					}
				}
		}

		/// <summary>Runs frames until Application.Quit is called or the count is reached.</summary>
		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		internal static void RequestQuit() { QuitRequested = true; }

		/// <summary>What the player does on exit: OnApplicationQuit to every behaviour, then PlayerPrefs are written.</summary>
		public static void Shutdown()
		{
			foreach (MonoBehaviour mb in Behaviours(false).ToList()) Messages.Send(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>Wipes the world: every object, scene, resource built, pending call, input and clock (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject g in _objects.ToList()) { foreach (Component c in g._components) c._destroyed = true; g._destroyed = true; }
			_objects.Clear();
			_pendingDestroys.Clear();
			OpenedUrls.Clear();
			QuitRequested = false;
			UpdatePass = 0;
			Time.ResetClock();
			Input.ResetAll();
			Rewired.ReInput.Reset();
			SceneManager.ResetScenes();
			Resources.ResetCache();
			PlayerPrefs.Reload();
		}
	}
}
