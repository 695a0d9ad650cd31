// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (the engine is not here): the component model,
// enable/disable, coroutines and Invoke, run by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;
		[NonSerialized] internal bool _awoken;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject?.transform; } }
		public override string name { get { return _gameObject != null ? _gameObject.name : base.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { _gameObject.GetComponents(results); }
		public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { _gameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { _gameObject.GetComponentsInChildren(includeInactive, results); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
		public T GetComponentInParent<T>(bool includeInactive) { return _gameObject.GetComponentInParent<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return _gameObject.GetComponentInParent(type); }

		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { _gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { _gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, parameter, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, options); }

		/// <summary>Engine hooks for stand-in components that act on their own (Animator, AudioSource, ...).</summary>
		internal virtual void EngineAwake() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineUpdate() { }
		internal virtual void EngineFixedUpdate() { }
	}

	public partial class Behaviour : Component
	{
		bool _enabled = true;
		[NonSerialized] internal bool _enableCalled;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				Engine.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _started;
		[NonSerialized] internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
		[NonSerialized] internal readonly List<Engine.PendingInvoke> _invokes = new List<Engine.PendingInvoke>();


		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// A null routine gives null here; Unity throws a NullReferenceException.
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy || !_gameObject._live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Begin(this, routine);
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.Find(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			Coroutine c = StartCoroutine(routine);
			if (c != null) c._methodName = methodName;
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in _coroutines.Where(c => c._routine == routine).ToList()) c.Stop(); }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in _coroutines.Where(c => c._methodName == methodName).ToList()) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in _coroutines.ToList()) c.Stop(); }

		public void Invoke(string methodName, float time) { _invokes.Add(new Engine.PendingInvoke(methodName, Time.time + time, -1f)); }
		/// <summary>
		/// A repeatRate of zero or less leads to a single call here, because RunInvokes repeats
		/// only when the rate is above zero; Unity throws for such a rate.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) { _invokes.Add(new Engine.PendingInvoke(methodName, Time.time + time, repeatRate)); }
		public void CancelInvoke() { _invokes.Clear(); }
		public void CancelInvoke(string methodName) { _invokes.RemoveAll(i => i.Method == methodName); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Cloner.FillSerialized(so);
			so.name = "";
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
			return so;
		}
	}
}
