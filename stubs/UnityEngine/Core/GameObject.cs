// Stand-in for Unity's UnityEngine.GameObject (the engine is not here): components, activation, tags, layers, messages, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public sealed partial class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal bool _live;
		[NonSerialized] internal Scene _scene;
		internal bool _activeSelf = true;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_live = Engine.CreatingLiveObjects;
			bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			AddInternal(rect ? new RectTransform() : new Transform());
			if (_live)
			{
				_scene = SceneManager.SceneForNewObjects;
				Engine.Register(this);
			}
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		internal GameObject(string name, bool live, Transform transform)
		{
			this.name = name;
			_live = live;
			AddInternal(transform);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)_components[0]; } }
		/// <summary>
		/// Any string is stored, unlike Unity, which throws a UnityException when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }
		/// <summary>
		/// Any int is kept, unlike Unity, which only takes layers 0 to 31 and reports an error for
		/// other values.
		/// </summary>
		public int layer { get; set; }
		public Scene scene { get { return transform.root.gameObject._scene; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf) return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public bool CompareTag(string tag) { return _tag == tag; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			var before = Engine.ActiveStates(this);
			_activeSelf = value;
			Engine.ApplyActivation(before);
		}

		internal void AddInternal(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform)) return ToRectTransform();
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			Cloner.FillSerialized(c);
			AddInternal(c);
			if (_live) Engine.ComponentAdded(c);
			return c;
		}

		/// <summary>Replaces the plain Transform by a RectTransform in place, as Unity does when a UI component is added.</summary>
		internal RectTransform ToRectTransform()
		{
			if (transform is RectTransform rt) return rt;
			Transform old = transform;
			rt = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
			rt._gameObject = this;
			_components[0] = rt;
			rt._parent = old._parent;
			if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
			foreach (Transform c in old._children) { c._parent = rt; rt._children.Add(c); }
			old._destroyed = true;
			return rt;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return _components.Where(c => !c._destroyed).OfType<T>().ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type type) { return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return Descendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
		public Component GetComponentInParent(Type type, bool includeInactive = false)
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					Component c = t.gameObject.GetComponent(type);
					if (c != null) return c;
				}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		/// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
		internal IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in transform._children.ToArray())
				foreach (GameObject g in child.gameObject.Descendants(includeInactive))
					yield return g;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (GameObject g in Descendants(false).ToList()) any |= g.Deliver(methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in _components.ToArray())
			{
				if (c._destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo m = Messages.Find(c.GetType(), methodName, value);
				if (m == null) continue;
				any = true;
				Messages.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			return any;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in Engine.LiveObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
				{
					Transform t = root.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}
}
