/*
 * Drives boss phases. Other components register numbered states with AddState; the handler enters
 * InitialPhase at Start and each later phase once the boss's health falls to that phase's
 * threshold. The current index lives in OptionalStateMatchBrain when one is set, otherwise in a
 * local field. It can announce the spawn on the first physics step, sends boss_dead once when
 * health runs out, and on any boss_dead event stops damage tracking and releases active
 * projectiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossStateHandler : MonoBehaviour, IPausable
{
	private class State
	{
		public StateDelegate EnterStateCallback;

		public StateDelegate ChooseActionCallback;

		/// <summary>
		/// A value of -1 means health never triggers entry into this state.
		/// </summary>
		public int TransitionAtHealth;
	}

	public delegate void StateDelegate();

	public NPCID HealthNpcid;

	public bool SendBossSpawnEventAtStart = true;

	public bool SendBossDeadEventAtNoHp = true;

	public NPCBrain OptionalStateMatchBrain;

	public bool RestrictToHealthThresholds;

	public int InitialPhase = 1;

	[SerializeField]
	[ReadOnly]
	private int _currentState;

	private bool _hasSpawned;

	private bool _hasDied;

	private List<State> _states;

	public int CurrentState
	{
		get
		{
			if (OptionalStateMatchBrain != null)
			{
				return OptionalStateMatchBrain.CurrentActionState;
			}
			return _currentState;
		}
		set
		{
			if (OptionalStateMatchBrain != null)
			{
				OptionalStateMatchBrain.CurrentActionState = value;
			}
			else
			{
				_currentState = value;
			}
			enterState(value);
		}
	}

	public void AddState(int stateIndex, StateDelegate enterStateCallback, StateDelegate stateChooseActionDelegate, int transitionAtHealth = -1)
	{
		// Gaps are padded with nulls, so AddState(2) on an empty handler gives [null, null, state
		// 2]. A later call for the same index replaces that entry.
		if (_states == null)
		{
			_states = new List<State>(stateIndex + 1);
		}
		while (_states.Count <= stateIndex)
		{
			_states.Add(null);
		}
		State state = new State();
		state.EnterStateCallback = enterStateCallback;
		state.ChooseActionCallback = stateChooseActionDelegate;
		state.TransitionAtHealth = transitionAtHealth;
		_states[stateIndex] = state;
	}

	public void ChooseAction()
	{
		_states[CurrentState].ChooseActionCallback();
	}

	public void SetBossSpawned()
	{
		GlobalStats.StartTrackingDamage();
		GlobalEvents.SendEvent(new bossspawn_event(HealthNpcid.gameObject, isSecondary: false));
	}

	private void Start()
	{
		// The InitialPhase state must be registered before Start, because the setter calls its
		// enter callback.
		CurrentState = InitialPhase;
		GlobalEvents.Listen("boss_dead", this, onBossDead);
	}

	private void FixedUpdate()
	{
		// The spawn event goes out on the first physics step only; without
		// SendBossSpawnEventAtStart, sending it is left to callers of SetBossSpawned.
		if (!_hasSpawned && SendBossSpawnEventAtStart)
		{
			_hasSpawned = true;
			SetBossSpawned();
		}
		else
		{
			if (_hasDied || !(HealthNpcid != null))
			{
				return;
			}
			// Only the next index is checked, so phases advance at most one per physics step.
			int num = CurrentState + 1;
			// With RestrictToHealthThresholds, zero health is ignored while later phases remain.
			if (HealthNpcid.life <= 0 && (!RestrictToHealthThresholds || num >= _states.Count))
			{
				_hasDied = true;
				if (SendBossDeadEventAtNoHp)
				{
					GlobalEvents.SendEvent(new boss_dead());
				}
			}
			else if (num < _states.Count)
			{
				State state = _states[num];
				// A transition happens once health reaches the next threshold, and restricted
				// bosses are lifted back up to it. With a next threshold of 50 and health dropping
				// to 20 or -10, restriction sets health to 50; without restriction, health stays
				// where it fell.
				if (state.TransitionAtHealth != -1 && state.TransitionAtHealth >= HealthNpcid.life)
				{
					if (RestrictToHealthThresholds)
					{
						HealthNpcid.life = state.TransitionAtHealth;
					}
					CurrentState = num;
				}
			}
		}
	}

	private void enterState(int state)
	{
		// Reads CurrentState, which the setter has already updated to the new value.
		_states[CurrentState].EnterStateCallback();
	}

	private void onBossDead(EventNotifier.Event e)
	{
		GlobalStats.StopTrackingDamage();
		// Runs for any boss_dead event on GlobalEvents, not only one sent by this handler.
		projectile[] array = Object.FindObjectsOfType<projectile>();
		foreach (projectile projectile in array)
		{
			if (projectile.gameObject.activeInHierarchy)
			{
				projectile.PooledRelease();
			}
		}
	}
}
