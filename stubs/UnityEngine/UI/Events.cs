// Stand-in for Unity's UnityEngine.Events (the engine is not here): UnityEvent and UnityAction; only what the game calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Persistent listeners are the scene's wiring (copied by Instantiate, rebound to the copy's objects);
	/// runtime listeners are those added in code (not copied). Invoke calls persistent then runtime listeners,
	/// skipping any whose target object was destroyed.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> m_PersistentCalls = new List<Delegate>();
		/// <summary>The int argument the scene gives a persistent call that takes one, by the call's place.</summary>
		internal Dictionary<int, int> m_PersistentArguments = new Dictionary<int, int>();
		[NonSerialized] internal List<Delegate> m_Calls = new List<Delegate>();

		internal IEnumerable<Delegate> Calls() { return m_PersistentCalls.Concat(m_Calls).Where(d => !(d.Target is Object o) || o != null).ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>Stand-in only: wires a listener as the scene file would (Unity does it in the inspector).</summary>
		public void AddPersistentListener(UnityAction call) { m_PersistentCalls.Add(call); }
		/// <summary>Stand-in only: wires a listener with the int argument the scene file gives it.</summary>
		public void AddPersistentListener(UnityAction<int> call, int argument) { m_PersistentArguments[m_PersistentCalls.Count] = argument; m_PersistentCalls.Add(call); }
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void Invoke()
		{
			foreach (Delegate d in Calls())
				if (d is UnityAction<int> call) call(m_PersistentArguments[m_PersistentCalls.IndexOf(d)]);
				else ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0); }
	}
}
