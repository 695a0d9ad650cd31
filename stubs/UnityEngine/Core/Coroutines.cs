// Stand-in for Unity's coroutines and yield instructions (the engine is not here): Coroutine, WaitForSeconds,
// WaitForSecondsRealtime, WaitForFixedUpdate, WaitForEndOfFrame, WaitUntil, WaitWhile, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float _until = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (_until < 0f) _until = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < _until;
				if (!wait) _until = -1f;
				return wait;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting { get { return !_predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting { get { return _predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> _completed;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>Raised when the operation is done; a handler added after that is called at once, as in Unity.</summary>
		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else _completed += value; }
			remove { _completed -= value; }
		}
		internal void Complete()
		{
			progress = 1f;
			isDone = true;
			_completed?.Invoke(this);
		}
	}

	/// <summary>A running coroutine: its enumerator is advanced by the frame loop according to what it last yielded.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _methodName;
		internal bool _done;
		object _wait;
		float _waitUntil;
		int _yieldPass;
		Coroutine _child;
		readonly List<Coroutine> _waiters = new List<Coroutine>();

		internal static Coroutine Begin(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { _owner = owner, _routine = routine };
			owner._coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal void Advance()
		{
			while (!_done)
			{
				bool more;
				try { more = _routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (_done) return;
				if (!more) { Finish(); return; }
				object y = _routine.Current;
				_yieldPass = Engine.UpdatePass;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					Coroutine child = Begin(_owner, nested);
					if (child._done) continue;
					_child = child;
					y = child;
				}
				if (y is Coroutine co)
				{
					if (co._done) { _wait = null; return; }
					co._waiters.Add(this);
				}
				else if (y is WaitForSeconds w) _waitUntil = Time.time + w.m_Seconds;
				_wait = y;
				return;
			}
		}

		void Finish()
		{
			_done = true;
			_owner._coroutines.Remove(this);
			foreach (Coroutine w in _waiters.ToArray())
				if (!w._done && w._wait == this && w._owner) { w._wait = null; w._child = null; w.Advance(); }
			_waiters.Clear();
		}

		internal void Stop()
		{
			_done = true;
			_owner._coroutines.Remove(this);
			if (_child != null) _child.Stop();
		}

		internal enum Phase { Update, Fixed, EndOfFrame }

		internal bool Ready(Phase phase)
		{
			switch (_wait)
			{
				case WaitForFixedUpdate _: return phase == Phase.Fixed;
				case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
			}
			if (phase != Phase.Update || _yieldPass >= Engine.UpdatePass) return false;
			switch (_wait)
			{
				case WaitForSeconds _: return Time.time >= _waitUntil;
				case CustomYieldInstruction c: return !c.keepWaiting;
				case AsyncOperation a: return a.isDone;
				case Coroutine co: return co._done;
				default: return true;
			}
		}
	}
}
