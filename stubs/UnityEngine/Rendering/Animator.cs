// Stand-in for Unity's Animator, RuntimeAnimatorController, AnimatorOverrideController, AnimatorStateInfo and
// StateMachineBehaviour (the engine is not here): no curves are sampled; the Animator keeps its parameters, plays the
// state it is told to (or that a trigger leads to), advances its time and sends the clip's animation events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>The controller asset. Its states are its clips, by name (Unity keeps a state graph in the asset); the
	/// first clip's state plays when the Animator starts, and a trigger leads to the state named like it.</summary>
	public class RuntimeAnimatorController : Object
	{
		AnimationClip[] _clips = new AnimationClip[0];
		[NonSerialized] Dictionary<int, AnimationClip> _byHash;

		public AnimationClip[] animationClips { get { return _clips; } set { _clips = value; _byHash = null; } }
		/// <summary>Stand-in only: the StateMachineBehaviours on each state (each Animator gets its own copies).</summary>
		public Dictionary<string, StateMachineBehaviour[]> stateBehaviours = new Dictionary<string, StateMachineBehaviour[]>();

		/// <summary>The clip of the state with that short or full-path hash.</summary>
		internal AnimationClip Clip(int hash)
		{
			if (_byHash == null)
			{
				_byHash = new Dictionary<int, AnimationClip>();
				foreach (AnimationClip c in _clips.Where(c => c != null).Reverse())
					_byHash[Animator.StringToHash(c.name)] = _byHash[Animator.StringToHash("Base Layer." + c.name)] = c;
			}
			return _byHash.TryGetValue(hash, out AnimationClip clip) ? clip : null;
		}
	}

	public class AnimatorOverrideController : RuntimeAnimatorController { }

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public struct AnimatorStateInfo
	{
		internal int _hash, _fullHash;
		internal float _time, _length;

		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == _hash || h == _fullHash; }
		public float normalizedTime { get { return _length > 0f ? _time / _length : 0f; } }
		public float length { get { return _length; } }
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController _controller;
		public float speed { get; set; } = 1f;

		[NonSerialized] readonly Dictionary<int, float> _params = new Dictionary<int, float>();
		[NonSerialized] readonly HashSet<int> _triggers = new HashSet<int>();
		[NonSerialized] readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> _behaviours = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
		[NonSerialized] int _state, _fullState, _version;
		[NonSerialized] string _stateName;
		[NonSerialized] AnimationClip _clip;
		[NonSerialized] float _time, _fired;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set { if (_controller == value) return; _controller = value; Rebind(); }
		}

		public static int StringToHash(string name)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320u & (0u - (c & 1u)));
			}
			return (int)~c;
		}

		/// <summary>Unity resets an Animator's state and parameters each time it is enabled.</summary>
		internal override void EngineEnable() { Rebind(); }

		/// <summary>Back to the controller's defaults: parameters cleared, the default state from its start.</summary>
		public void Rebind()
		{
			_params.Clear();
			_triggers.Clear();
			Exit();
			_state = _fullState = 0;
			_stateName = null;
			_clip = null;
			if (_controller == null) return;
			string first = _controller.animationClips.FirstOrDefault(c => c != null)?.name;
			if (first != null) Enter(first, StringToHash(first), 0f);
		}

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { _params[id] = value ? 1f : 0f; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return _params.TryGetValue(id, out float v) && v != 0f; }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { _params[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { return _params.TryGetValue(id, out float v) ? v : 0f; }
		public void SetInteger(string name, int value) { SetFloat(StringToHash(name), value); }
		public void SetInteger(int id, int value) { SetFloat(id, value); }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { _triggers.Add(id); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { _triggers.Remove(id); }

		public bool HasState(int layerIndex, int stateID)
		{
			return _controller != null && (_controller.Clip(stateID) != null || _controller.stateBehaviours.Keys.Any(s => StringToHash(s) == stateID || StringToHash("Base Layer." + s) == stateID));
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), stateName, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, null, normalizedTime); }
		void Play(int hash, string name, float normalizedTime)
		{
			// With no time given, the state that is already playing goes on.
			if (float.IsNegativeInfinity(normalizedTime) && _version > 0 && (hash == _state || hash == _fullState)) return;
			Exit();
			Enter(name, hash, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { _hash = _state, _fullHash = _fullState, _time = _time, _length = Length };
		}

		/// <summary>A state with no clip lasts a second, as an empty state does.</summary>
		float Length { get { return _clip != null ? _clip.length : 1f; } }

		void Enter(string name, int hash, float normalizedTime)
		{
			_clip = _controller?.Clip(hash);
			_stateName = name ?? _clip?.name;
			_state = _stateName != null ? StringToHash(_stateName) : hash;
			_fullState = _stateName != null ? StringToHash("Base Layer." + _stateName) : hash;
			_time = normalizedTime * Length;
			_fired = _time - 1e-5f;
			_version++;
			foreach (StateMachineBehaviour b in Behaviours()) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
		}

		void Exit()
		{
			if (_version == 0) return;
			foreach (StateMachineBehaviour b in Behaviours()) b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
		}

		IEnumerable<StateMachineBehaviour> Behaviours()
		{
			if (_controller == null || _stateName == null || !_controller.stateBehaviours.TryGetValue(_stateName, out StateMachineBehaviour[] list)) return new StateMachineBehaviour[0];
			return list.Where(b => b != null).Select(b => _behaviours.TryGetValue(b, out StateMachineBehaviour own) ? own : _behaviours[b] = Instantiate(b)).ToList();
		}

		internal override void EngineUpdate()
		{
			if (_controller != null && _triggers.Count > 0)
				foreach (int t in _triggers.ToList())
				{
					string target = _controller.Clip(t)?.name;
					if (target == null) continue;
					_triggers.Remove(t);
					Exit();
					Enter(target, StringToHash(target), 0f);
					break;
				}
			_time += Time.deltaTime * speed;
			if (_clip == null || _time <= _fired) return;
			int version = _version;
			foreach (AnimationEvent e in _clip.EventsBetween(_fired, _time).ToList())
			{
				if (version != _version || !this || !isActiveAndEnabled) return;
				e.SendTo(gameObject);
			}
			if (version == _version) _fired = _time;
		}
	}
}
