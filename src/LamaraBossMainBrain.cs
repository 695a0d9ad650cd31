/*
 * Runs a multi-phase boss by stepping through each phase's list of actions in a loop, with every
 * action value bound to a handler that is registered with the NPCBrain base. The boss's life is
 * rebuilt on every physics step from the cores of the current phase plus the full life of all
 * later phases. When the current phase's living cores reach zero, OnPhaseOver fires. A head rise
 * pattern blocks further actions until each head reports back through OnHeadFinished, and a timer
 * started with the pattern applies the chosen HeadSequenceTakingTooLongResponse if the heads are
 * still out when it fires. That response is undone when the last head finishes. EnterPhase
 * switches phases by name and restarts the sequence at its first entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class LamaraBossMainBrain : NPCBrain
{
	/// <summary>
	/// Each value is cast to int and used as the action id in AddAction and ChooseAction, so its
	/// position in this list is its id.
	/// </summary>
	public enum LamaraAction
	{
		EMPTY,
		Wait,
		RisePatternA,
		RisePatternB,
		RisePatternC,
		RisePatternD,
		EnablePassiveCoreShots,
		DisablePassiveCoreShots,
		Laser1,
		Laser2,
		Laser3,
		CoreWatch,
		TentacleBashLeft,
		TentacleBashRight,
		TentacleBashRandom,
		EnableImmortalSpawning,
		DisableImmortalSpawning,
		EnableDrops,
		DisableDrops,
		StartExtraHeads,
		SendBackExtraHeads
	}
	#region LamaraActionState
	/// <summary>
	/// One phase of the fight: EnterPhase finds it by Name, ChooseAction loops over ActionSequence,
	/// and Cores supply the phase's share of the boss's life.
	/// </summary>
	[Serializable]
	public class LamaraActionState
	{
		public string Name = "Unaware";
		public LamaraBossMainBrain.LamaraAction[] ActionSequence;
		public LamaraBossCoreBrain[] Cores;
	}
	#endregion
	/// <summary>
	/// Picks what onHeadsTakingTooLong turns on and what OnHeadFinished turns off again. None does
	/// nothing in either place.
	/// </summary>
	public enum HeadsTakeTooLongResponse
	{
		None,
		CoreStreamAttack,
		FasterDrops,
		StreamAttackAndFasterDrops,
		ExtraHeads,
		ExtraHeadsAndStreamAttack,
		HeadsBecomeInvincible
	}

	[Header("Lamara Properties")]
	public LamaraBossHead[] Heads;
	public LamaraBossHead[] ExtraHeads;
	public Vector2 WaitDurationRange;
	public LamaraLaserController LaserController;
	public LamaraImmortalSpawnController ImmortalController;
	public LamaraGlobDropController DropController;
	public GameObject BashTentacleLeft;
	public GameObject BashTentacleRight;
	/// <summary>
	/// The array index is the base action state. Order also decides life stacking, because the
	/// cores of every later entry count as the floor for an earlier one.
	/// </summary>
	public LamaraBossMainBrain.LamaraActionState[] ActionStates;
	public UnityEvent OnPhaseOver;
	/// <summary>
	/// Minimum ActionDelay applied on entering a phase. setActionState keeps a longer delay that is
	/// already pending.
	/// </summary>
	public float NewPhaseActionDelay = 3f;
	/// <summary>
	/// Stagger between successive cores starting their watch in coreWatchAction, and the length
	/// each watch is given.
	/// </summary>
	public float CoreWatchEnableInterval = 4f;
	public float TentacleBashActionDelay = 2f;
	public float HeadSequenceTakingTooLongTime = 12f;
	public LamaraBossMainBrain.HeadsTakeTooLongResponse HeadSequenceTakingTooLongResponse = LamaraBossMainBrain.HeadsTakeTooLongResponse.FasterDrops;
	private Timer _headsTakingTooLongTimer;
	/// <summary>
	/// Phase name to ActionStates index. Dictionary.Add throws on duplicate names.
	/// </summary>
	private Dictionary<string, int> _stateIndices;
	/// <summary>
	/// Index of the last chosen entry in the current sequence. A value of -1 makes the next
	/// ChooseAction pick entry 0.
	/// </summary>
	private int _prevActionIndex;
	/// <summary>
	/// True while heads are running a rise pattern. It blocks CanAct and freezes the action-delay
	/// countdown.
	/// </summary>
	private bool _stillActing;
	private int _headsRemaining;
	/// <summary>
	/// For each phase, the summed starting life of the cores in all later phases.
	/// </summary>
	private int[] _minHpPerState;
	[SerializeField]
	[ReadOnly]
	private LamaraBossMainBrain.LamaraAction _prevAction;

	protected override void Awake()
	{
		base.Awake();
		// Handler for every action value. EMPTY maps to null. A sequence entry missing from this
		// table would throw at the lookup below.
		Dictionary<LamaraBossMainBrain.LamaraAction, NPCBrain.DoActionDelegate> dictionary = new Dictionary<LamaraBossMainBrain.LamaraAction, NPCBrain.DoActionDelegate>
		{
			{
				LamaraBossMainBrain.LamaraAction.EMPTY,
				null
			},
			{
				LamaraBossMainBrain.LamaraAction.Wait,
				new NPCBrain.DoActionDelegate(this.waitAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.RisePatternA,
				new NPCBrain.DoActionDelegate(this.risePatternAAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.RisePatternB,
				new NPCBrain.DoActionDelegate(this.risePatternBAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.RisePatternC,
				new NPCBrain.DoActionDelegate(this.risePatternCAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.RisePatternD,
				new NPCBrain.DoActionDelegate(this.risePatternDAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.EnablePassiveCoreShots,
				new NPCBrain.DoActionDelegate(this.enablePassiveShotsAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.DisablePassiveCoreShots,
				new NPCBrain.DoActionDelegate(this.disablePassiveShotsAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.Laser1,
				new NPCBrain.DoActionDelegate(this.laser1Action)
			},
			{
				LamaraBossMainBrain.LamaraAction.Laser2,
				new NPCBrain.DoActionDelegate(this.laser2Action)
			},
			{
				LamaraBossMainBrain.LamaraAction.Laser3,
				new NPCBrain.DoActionDelegate(this.laser3Action)
			},
			{
				LamaraBossMainBrain.LamaraAction.CoreWatch,
				new NPCBrain.DoActionDelegate(this.coreWatchAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.TentacleBashLeft,
				new NPCBrain.DoActionDelegate(this.tentacleBashLeftAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.TentacleBashRight,
				new NPCBrain.DoActionDelegate(this.tentacleBashRightAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.TentacleBashRandom,
				new NPCBrain.DoActionDelegate(this.tentacleBashRandomAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.EnableImmortalSpawning,
				new NPCBrain.DoActionDelegate(this.enableImmortalSpawningAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.DisableImmortalSpawning,
				new NPCBrain.DoActionDelegate(this.disableImmortalSpawningAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.EnableDrops,
				new NPCBrain.DoActionDelegate(this.enableDropsAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.DisableDrops,
				new NPCBrain.DoActionDelegate(this.disableDropsAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.StartExtraHeads,
				new NPCBrain.DoActionDelegate(this.startExtraHeadsAction)
			},
			{
				LamaraBossMainBrain.LamaraAction.SendBackExtraHeads,
				new NPCBrain.DoActionDelegate(this.sendBackExtraHeads)
			}
		};
		this._stateIndices = new Dictionary<string, int>();
		for (int i = 0; i < this.ActionStates.Length; i++)
		{
			LamaraBossMainBrain.LamaraActionState actionState = this.ActionStates[i];
			this._stateIndices.Add(actionState.Name, i);
			for (int j = 0; j < actionState.ActionSequence.Length; j++)
			{
				LamaraBossMainBrain.LamaraAction lamaraAction = actionState.ActionSequence[j];
				// Registers each sequence entry under phase i, using the enum's int value as the
				// action id.
				this.AddAction(dictionary[lamaraAction], i, (int)lamaraAction);
			}
		}
		// Started by risePatternActionHelper. When it fires, it calls onHeadsTakingTooLong.
		this._headsTakingTooLongTimer = new Timer(this.HeadSequenceTakingTooLongTime, false, false, new Timer.TimerCallback(this.onHeadsTakingTooLong));
	}

	protected override void Start()
	{
		base.Start();
		this._minHpPerState = new int[this.ActionStates.Length];
		int num = 0;
		// Walks phases from last to first so each one's floor is the running total of later cores.
		// Example: core totals 100, 50 and 30 for phases 0, 1 and 2 give floors 80, 30 and 0, and
		// a max life of 180.
		for (int i = this.ActionStates.Length - 1; i >= 0; i--)
		{
			LamaraBossMainBrain.LamaraActionState lamaraActionState = this.ActionStates[i];
			this._minHpPerState[i] = num;
			for (int j = 0; j < lamaraActionState.Cores.Length; j++)
			{
				num += lamaraActionState.Cores[j].Id.life;
			}
		}
		this._npcid.life = num;
		this._npcid.maxlife = num;
	}

	/// <summary>
	/// Empty override, so the base awareness step is replaced with nothing.
	/// </summary>
	protected override void BecomeAware()
	{
	}

	public void EnterPhase(string actionState)
	{
		if (!this._stateIndices.ContainsKey(actionState))
		{
			UnityEngine.Debug.LogError("NemahDraiBossBrain doesn't have a grounded action state named '" + actionState + "'!");
		}
		else
		{
			this.setActionState(this._stateIndices[actionState]);
		}
		// Reset even when the name is unknown, so the current phase's sequence restarts from its
		// first entry.
		this._prevActionIndex = -1;
	}

	protected override void ChooseAction()
	{
		LamaraBossMainBrain.LamaraActionState lamaraActionState = this.ActionStates[this.CurrentActionState];
		// An empty sequence leaves the choice at 0, which is EMPTY and has a null handler.
		this._actionChoice = 0;
		if (lamaraActionState.ActionSequence.Length > 0)
		{
			// Steps cyclically. Example: with length 3 and previous index 2, the index becomes 3
			// and wraps to 0.
			this._prevActionIndex++;
			if (this._prevActionIndex >= lamaraActionState.ActionSequence.Length)
			{
				this._prevActionIndex = 0;
			}
			this._actionChoice = (int)lamaraActionState.ActionSequence[this._prevActionIndex];
			this._prevAction = (LamaraBossMainBrain.LamaraAction)this._actionChoice;
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		this._headsTakingTooLongTimer.update();
		this.updateLife();
	}

	private void updateLife()
	{
		// Only non-null, living cores count, and negative life is clamped to zero. Example: floor
		// 30 with cores at 20 and -5 gives life 50.
		int num = 0;
		LamaraBossMainBrain.LamaraActionState currentState = this.CurrentState;
		for (int i = 0; i < currentState.Cores.Length; i++)
		{
			LamaraBossCoreBrain lamaraBossCoreBrain = currentState.Cores[i];
			if (lamaraBossCoreBrain != null && lamaraBossCoreBrain.Id.state != State.dead)
			{
				num += Mathf.Max(lamaraBossCoreBrain.Id.life, 0);
			}
		}
		this._npcid.life = this._minHpPerState[this.CurrentActionState] + num;
		// Fires on every physics step while the sum stays zero, until a phase with living cores is
		// entered or the component is disabled.
		if (num == 0 && this.OnPhaseOver != null)
		{
			this.OnPhaseOver.Invoke();
		}
	}

	protected override bool CanAct()
	{
		return !this._stillActing && base.CanAct();
	}

	protected override void UpdateActionDelay()
	{
		// Keeps the delay from counting down while heads run, so the 0.5 s set by a rise pattern
		// starts only after they finish.
		if (!this._stillActing)
		{
			base.UpdateActionDelay();
		}
	}

	protected override void ApplyDeath()
	{
		base.ApplyDeath();
		this.resetState();
		this.LaserController.Halt();
		for (int i = 0; i < this.Heads.Length; i++)
		{
			this.Heads[i].DestroyProjectiles();
			this.Heads[i].gameObject.SetActive(false);
		}
		for (int j = 0; j < this.ExtraHeads.Length; j++)
		{
			this.ExtraHeads[j].DestroyProjectiles();
			this.ExtraHeads[j].gameObject.SetActive(false);
		}
		// Clears projectiles from the cores of every phase, not only the current one.
		for (int k = 0; k < this.ActionStates.Length; k++)
		{
			for (int l = 0; l < this.ActionStates[k].Cores.Length; l++)
			{
				this.ActionStates[k].Cores[l].DestroyProjectiles();
			}
		}
		// A disabled MonoBehaviour gets no FixedUpdate, so life updates and OnPhaseOver stop here.
		base.enabled = false;
	}

	private void waitAction()
	{
		this.ActionDelay = this.WaitDurationRange.RandomValue();
	}

	private void risePatternAAction()
	{
		this.risePatternActionHelper(LamaraBossHead.HeadAction.SequenceA);
	}

	private void risePatternBAction()
	{
		this.risePatternActionHelper(LamaraBossHead.HeadAction.SequenceB);
	}

	private void risePatternCAction()
	{
		this.risePatternActionHelper(LamaraBossHead.HeadAction.SequenceC);
	}

	private void risePatternDAction()
	{
		this.risePatternActionHelper(LamaraBossHead.HeadAction.SequenceD);
	}

	/// <summary>
	/// Starts every head on the same sequence, then arms the timer and the head count. Only
	/// OnHeadFinished clears _stillActing, once the count reaches zero.
	/// </summary>
	private void risePatternActionHelper(LamaraBossHead.HeadAction headAction)
	{
		for (int i = 0; i < this.Heads.Length; i++)
		{
			this.Heads[i].DoAction(headAction);
		}
		this._headsTakingTooLongTimer.resetAndStart();
		this._headsRemaining = this.Heads.Length;
		this._stillActing = true;
		this.ActionDelay = 0.5f;
	}

	private void enablePassiveShotsAction()
	{
		LamaraBossMainBrain.LamaraActionState currentState = this.CurrentState;
		for (int i = 0; i < currentState.Cores.Length; i++)
		{
			if (currentState.Cores[i] != null && currentState.Cores[i].Id.state != State.dead)
			{
				currentState.Cores[i].EnableShots();
			}
		}
	}

	private void disablePassiveShotsAction()
	{
		LamaraBossMainBrain.LamaraActionState currentState = this.CurrentState;
		for (int i = 0; i < currentState.Cores.Length; i++)
		{
			if (currentState.Cores[i] != null && currentState.Cores[i].Id.state != State.dead)
			{
				currentState.Cores[i].DisableShots();
			}
		}
	}

	private void enableImmortalSpawningAction()
	{
		this.ImmortalController.ResumeSpawning();
	}

	private void disableImmortalSpawningAction()
	{
		this.ImmortalController.PauseSpawning();
	}

	private void enableDropsAction()
	{
		this.DropController.ResumeSpawning();
	}

	private void disableDropsAction()
	{
		this.DropController.PauseSpawning();
	}

	/// <summary>
	/// Starts the watch on each living core at a staggered offset and waits out the whole stagger.
	/// Example: 3 living cores with interval 4 start at 0, 4 and 8, and ActionDelay is 12. With no
	/// living cores the delay is 0.
	/// </summary>
	private void coreWatchAction()
	{
		LamaraBossMainBrain.LamaraActionState currentState = this.CurrentState;
		int num = 0;
		for (int i = 0; i < currentState.Cores.Length; i++)
		{
			if (currentState.Cores[i] != null && currentState.Cores[i].Id.state != State.dead)
			{
				currentState.Cores[i].EnableCoreWatch(num * this.CoreWatchEnableInterval, this.CoreWatchEnableInterval);
				num++;
			}
		}
		this.ActionDelay = num * this.CoreWatchEnableInterval;
	}

	private void tentacleBashLeftAction()
	{
		this.tentacleBashActionHelper(this.BashTentacleLeft);
	}

	private void tentacleBashRightAction()
	{
		this.tentacleBashActionHelper(this.BashTentacleRight);
	}

	private void tentacleBashRandomAction()
	{
		// Right when Random.value is below 0.5, otherwise left.
		this.tentacleBashActionHelper((UnityEngine.Random.value < 0.5f) ? this.BashTentacleRight : this.BashTentacleLeft);
	}

	private void tentacleBashActionHelper(GameObject tentacle)
	{
		tentacle.SetActive(true);
		this.ActionDelay = this.TentacleBashActionDelay;
	}

	private void laser1Action()
	{
		this.laserActionHelper(1);
	}

	private void laser2Action()
	{
		this.laserActionHelper(2);
	}

	private void laser3Action()
	{
		this.laserActionHelper(3);
	}

	/// <summary>
	/// Waits for the .y of the initial delay plus one mouth interval .y per laser. Example: 1.5 +
	/// 0.8 × 3 = 3.9.
	/// </summary>
	private void laserActionHelper(int laserCount)
	{
		this.LaserController.StartAttack(laserCount);
		this.ActionDelay = this.LaserController.InitialDelayRange.y + this.LaserController.MouthIntervalRange.y * laserCount;
	}

	/// <summary>
	/// Called by each head as it finishes, and each call steps _headsRemaining toward 0. Extra
	/// heads are not part of this count.
	/// </summary>
	public void OnHeadFinished()
	{
		this._headsRemaining = this._headsRemaining.Approach(0, 1);
		if (this._headsRemaining == 0)
		{
			this._stillActing = false;
			// If the timer is still running, the escalation never fired, so pausing the timer is
			// enough. Otherwise the switch below undoes what onHeadsTakingTooLong turned on.
			if (this._headsTakingTooLongTimer.IsRunning)
			{
				this._headsTakingTooLongTimer.Paused = true;
				return;
			}
			switch (this.HeadSequenceTakingTooLongResponse)
			{
			case LamaraBossMainBrain.HeadsTakeTooLongResponse.CoreStreamAttack:
				this.disableStreamAttack();
				break;
			case LamaraBossMainBrain.HeadsTakeTooLongResponse.FasterDrops:
				this.disableFasterDrops();
				break;
			case LamaraBossMainBrain.HeadsTakeTooLongResponse.StreamAttackAndFasterDrops:
				this.disableStreamAttack();
				this.disableFasterDrops();
				break;
			case LamaraBossMainBrain.HeadsTakeTooLongResponse.ExtraHeads:
				this.sendBackExtraHeads();
				break;
			case LamaraBossMainBrain.HeadsTakeTooLongResponse.ExtraHeadsAndStreamAttack:
				this.disableStreamAttack();
				this.sendBackExtraHeads();
				break;
			case LamaraBossMainBrain.HeadsTakeTooLongResponse.HeadsBecomeInvincible:
				this.disableHeadsInvincible();
				break;
			}
		}
	}

	private void onHeadsTakingTooLong()
	{
		// Extra heads started here come only from the side away from the player (startExtraHeads
		// with all false).
		switch (this.HeadSequenceTakingTooLongResponse)
		{
		case LamaraBossMainBrain.HeadsTakeTooLongResponse.CoreStreamAttack:
			this.enableStreamAttack();
			break;
		case LamaraBossMainBrain.HeadsTakeTooLongResponse.FasterDrops:
			this.enableFasterDrops();
			break;
		case LamaraBossMainBrain.HeadsTakeTooLongResponse.StreamAttackAndFasterDrops:
			this.enableStreamAttack();
			this.enableFasterDrops();
			break;
		case LamaraBossMainBrain.HeadsTakeTooLongResponse.ExtraHeads:
			this.startExtraHeads(false);
			break;
		case LamaraBossMainBrain.HeadsTakeTooLongResponse.ExtraHeadsAndStreamAttack:
			this.enableStreamAttack();
			this.startExtraHeads(false);
			break;
		case LamaraBossMainBrain.HeadsTakeTooLongResponse.HeadsBecomeInvincible:
			this.enableHeadsInvincible();
			break;
		}
	}

	private void enableHeadsInvincible()
	{
		for (int i = 0; i < this.Heads.Length; i++)
		{
			LamaraBossHead lamaraBossHead = this.Heads[i];
			if (lamaraBossHead.gameObject.activeInHierarchy)
			{
				lamaraBossHead.StartInvincibleSequence();
			}
		}
	}

	/// <summary>
	/// The undo for HeadsBecomeInvincible does nothing.
	/// </summary>
	private void disableHeadsInvincible()
	{
	}

	private void startExtraHeadsAction()
	{
		this.startExtraHeads(true);
	}

	private void startExtraHeads(bool all = false)
	{
		// Mathf.Sign returns 1 for zero, so the side is -1 or 1. Example: player at x = -3 gives
		// -1, so an inactive head at x = 5 (sign 1) starts and one at x = -2 stays.
		int num = (!all) ? Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x)) : 0;
		for (int i = 0; i < this.ExtraHeads.Length; i++)
		{
			LamaraBossHead lamaraBossHead = this.ExtraHeads[i];
			// Heads already active are skipped, so repeated calls do not restart them.
			if (!lamaraBossHead.gameObject.activeInHierarchy)
			{
				if (all || Mathf.RoundToInt(Mathf.Sign(lamaraBossHead.transform.position.x)) != num)
				{
					lamaraBossHead.DoAction(LamaraBossHead.HeadAction.SequenceA);
				}
			}
		}
	}

	private void sendBackExtraHeads()
	{
		for (int i = 0; i < this.ExtraHeads.Length; i++)
		{
			LamaraBossHead lamaraBossHead = this.ExtraHeads[i];
			if (lamaraBossHead.gameObject.activeInHierarchy)
			{
				// Applies only to extra heads that are active, calling AllowProgress before
				// OnSkipToLastStep.
				lamaraBossHead.AllowProgress();
				lamaraBossHead.OnSkipToLastStep();
			}
		}
	}

	private void enableStreamAttack()
	{
		LamaraBossMainBrain.LamaraActionState currentState = this.CurrentState;
		for (int i = 0; i < currentState.Cores.Length; i++)
		{
			if (currentState.Cores[i] != null && currentState.Cores[i].Id.state != State.dead)
			{
				currentState.Cores[i].EnableStreamAttack();
			}
		}
	}

	private void disableStreamAttack()
	{
		LamaraBossMainBrain.LamaraActionState currentState = this.CurrentState;
		for (int i = 0; i < currentState.Cores.Length; i++)
		{
			if (currentState.Cores[i] != null && currentState.Cores[i].Id.state != State.dead)
			{
				currentState.Cores[i].DisableStreamAttack();
			}
		}
	}

	private void enableFasterDrops()
	{
		this.DropController.SpeedUpSpawning();
	}

	private void disableFasterDrops()
	{
		this.DropController.SlowDownSpawning();
	}

	private LamaraBossMainBrain.LamaraActionState CurrentState
	{
		get
		{
			return this.ActionStates[this.CurrentActionState];
		}
	}

	/// <summary>
	/// Activates every core of the new phase before raising the delay. Example: NewPhaseActionDelay
	/// 3 with 1 pending gives 3, while a pending 5 stays 5.
	/// </summary>
	private void setActionState(int newState)
	{
		this.CurrentActionState = newState;
		LamaraBossMainBrain.LamaraActionState currentState = this.CurrentState;
		for (int i = 0; i < currentState.Cores.Length; i++)
		{
			currentState.Cores[i].Activate();
		}
		if (this.ActionDelay < this.NewPhaseActionDelay)
		{
			this.ActionDelay = this.NewPhaseActionDelay;
		}
	}

	private void resetState()
	{
	}
}
