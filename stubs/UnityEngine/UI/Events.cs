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
		/// <summary>Persistent listeners the scene gives a string argument; they run after the other persistent ones.</summary>
		internal List<StringCall> m_StringCalls = new List<StringCall>();
		[NonSerialized] internal List<Delegate> m_Calls = new List<Delegate>();

		internal IEnumerable<Delegate> Calls()
		{
			IEnumerable<Delegate> withArgument = m_StringCalls.Where(c => Live(c.call)).Select(c => (Delegate)(UnityAction)(() => c.call(c.argument)));
			return m_PersistentCalls.Where(Live).Concat(withArgument).Concat(m_Calls.Where(Live)).ToArray();
		}

		static bool Live(Delegate d) { return !(d.Target is Object o) || o != null; }
	}

	/// <summary>A persistent call with the string argument the scene file gives it.</summary>
	[Serializable]
	internal sealed class StringCall
	{
		internal UnityAction<string> call;
		internal string argument;
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>Stand-in only: wires a listener as the scene file would (Unity does it in the inspector).</summary>
		public void AddPersistentListener(UnityAction call) { m_PersistentCalls.Add(call); }
		/// <summary>Stand-in only: the same, for a listener the scene gives a string argument.</summary>
		public void AddPersistentListener(UnityAction<string> call, string argument) { m_StringCalls.Add(new StringCall { call = call, argument = argument }); }
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void Invoke() { foreach (Delegate d in Calls()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0); }
	}
}
