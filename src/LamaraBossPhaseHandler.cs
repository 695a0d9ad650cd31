/*
 * Maps BossStateHandler states 1 to N onto the BossPhases entries. Entering a state passes the
 * phase name to MainBrain and sets up switches, cutscenes and both spawn controllers. OnPhaseOver,
 * driven by the main brain, moves to the next state or, after the last phase, raises boss_dead.
 * onBossDied then runs the cleanup.
 */
using System;
using UnityEngine;

public class LamaraBossPhaseHandler : MonoBehaviour, IPausable
{
	#region LamaraBossPhase
	[Serializable]
	public class LamaraBossPhase
	{
		public string LamaraActionState;
		public int MaxImmortals;
		public Vector2 ImmortalSpawnInterval;
		public bool SpawnGlobDrops;
		public Vector2 GlobDropSpawnInterval;
		public SwitchListener[] ActivateOnEnter;
		public SwitchListener[] DeactivateOnEnter;
		public Cutscene_starter[] CutscenesOnEnter;
	}
	#endregion
	public LamaraBossPhaseHandler.LamaraBossPhase[] BossPhases;
	public LamaraBossMainBrain MainBrain;
	public Cutscene_starter DefeatedCutscene;
	public LamaraImmortalSpawnController ImmortalSpawnController;
	public LamaraGlobDropController GlobDropController;
	private BossStateHandler _stateHandler;
	private NPCID _mainId;
	private bool _initialized;

	private void Awake()
	{
		this._stateHandler = base.GetComponent<BossStateHandler>();
		this._mainId = this.MainBrain.GetComponent<NPCID>();
		for (int i = 0; i < this.BossPhases.Length; i++)
		{
			// State i + 1 stands for phase i, and onEnterPhase subtracts one to get back to the
			// index.
			this._stateHandler.AddState(i + 1, new BossStateHandler.StateDelegate(this.onEnterPhase), null, -1);
		}
		GlobalEvents.Listen("boss_dead", this, new EventNotifier.EventCallback(this.onBossDied));
	}

	private void FixedUpdate()
	{
	}

	public void OnPhaseOver()
	{
		// Example: with 3 phases, state 2 moves to 3, and state 3 sends boss_dead.
		if (this._stateHandler.CurrentState < this.BossPhases.Length)
		{
			this._stateHandler.CurrentState++;
		}
		else
		{
			GlobalEvents.SendEvent(new boss_dead(), false);
		}
	}

	private void onEnterPhase()
	{
		// The AV_CAN_REVIVE switch is turned on only on the first phase entry. onBossDied turns it
		// off.
		if (!this._initialized)
		{
			GlobalStats.SetSwitchState("AV_CAN_REVIVE", true, null);
			this._initialized = true;
		}
		int num = this._stateHandler.CurrentState - 1;
		if (num < this.BossPhases.Length)
		{
			LamaraBossPhaseHandler.LamaraBossPhase lamaraBossPhase = this.BossPhases[num];
			this.onEnterPhase(lamaraBossPhase);
			for (int i = 0; i < lamaraBossPhase.ActivateOnEnter.Length; i++)
			{
				lamaraBossPhase.ActivateOnEnter[i].ToggleIfNecessary(true, true);
			}
			for (int j = 0; j < lamaraBossPhase.DeactivateOnEnter.Length; j++)
			{
				lamaraBossPhase.DeactivateOnEnter[j].ToggleIfNecessary(false, true);
			}
			for (int k = 0; k < lamaraBossPhase.CutscenesOnEnter.Length; k++)
			{
				lamaraBossPhase.CutscenesOnEnter[k].StartManually();
			}
			// Immortal spawning is restarted on each phase with that phase's cap and interval.
			this.ImmortalSpawnController.StartSpawning(lamaraBossPhase.MaxImmortals, lamaraBossPhase.ImmortalSpawnInterval);
			if (lamaraBossPhase.SpawnGlobDrops)
			{
				this.GlobDropController.StartSpawning(lamaraBossPhase.GlobDropSpawnInterval);
			}
			else
			{
				// Halt also clears the controller's spawning flag, so a later ResumeSpawning from
				// the main brain will not restart drops in this phase.
				this.GlobDropController.Halt();
			}
		}
	}

	private void onEnterPhase(LamaraBossPhaseHandler.LamaraBossPhase currentPhaseData)
	{
		this.MainBrain.EnterPhase(currentPhaseData.LamaraActionState);
	}

	private void onBossDied(EventNotifier.Event e)
	{
		GlobalStats.SetSwitchState("AV_CAN_REVIVE", false, null);
		GlobalEvents.SendEvent(new flashEvent(), false);
		// Deactivates its own object and then wipes both controllers' spawns. The defeat cutscene
		// is optional.
		base.gameObject.SetActive(false);
		this.GlobDropController.WipeSpawns();
		this.ImmortalSpawnController.WipeSpawns();
		GlobalEvents.SendEvent(new EventNotifier.Event("REMOVE_MOBS"), false);
		if (this.DefeatedCutscene != null)
		{
			this.DefeatedCutscene.StartManually();
		}
	}
}
