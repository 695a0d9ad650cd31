/*
 * Runs a multi-phase boss fight in which the boss health bar moves between a body NPC and a ghost
 * NPC. Awake registers one BossStateHandler state per configured phase, each with a health
 * threshold taken from that phase's percentage. Entering a state picks the opponent, points the
 * health bar at it, and toggles that phase's switches and cutscenes. A ghost phase starts a
 * countdown whose expiry plays a dive cutscene; that cutscene's REENTER_BODY event revives the
 * body. Quips pass through a short delay timer and a cooldown timer, and FixedUpdate advances all
 * three timers.
 */
using UnityEngine;

public class NemahDraiBossPhaseHandler : MonoBehaviour, IPausable
{
	public float TimeUntilGhostReEntersBody = 10f;
	public float PercentLifeToRecoverOnReEnter = 0.15f;
	
	public float QuipCooldown = 3f;
	
	public NemahDraiBossPhase[] BossPhases;
	public NemahDraiBossBrain NpcBrain;
	public Cutscene_starter DefeatedCutscene;
	public NPCNemahBossGhostBrain GhostBrain;
	public Cutscene_starter GhostDiveCutscene;
	public ProjectileSpawner[] RainSpawners;
	public NPCVoiceType NemahVoice;
	public string[] CastSpellQuip;
	public float CastQuipChance = 0.2f;
	public string[] EnterNewPhaseQuips;
	public float EnterNewPhaseQuipChance = 1f;
	public string[] ReanimateBodyQuips;
	public float ReanimateBodyQuipChance = 1f;
	public string[] OnGhostReachedFirstDestinationQuips;
	public float GhostReachedDestinationQuipChance = 1f;
	
	private BossStateHandler _stateHandler;
	private NPCID _draiId;
	private NPCID _ghostId;
	private Timer _reEnterBodyTimer;
	
	private Timer _quipTimer;
	private Timer _quipCooldownTimer;
	private Vector2 _quipPosition;
	private string _quip;

	private const string REENTER_BODY_EVENT = "REENTER_BODY";
	public const string DRAI_CAST_EVENT = "DRAI_BOSS_CAST";
	private const float QUIP_DELAY = 0.5f;
	private const float QUIP_DURATION = 2f;

	private void Awake ()
	{
		_stateHandler = GetComponent<BossStateHandler>();
		_draiId = NpcBrain.GetComponent<NPCID>();
		_ghostId = GhostBrain.GetComponent<NPCID>();
		// Fires onReEnterBody once TimeUntilGhostReEntersBody has elapsed after onEnterGhostPhase
		// restarts it.
		_reEnterBodyTimer = new Timer(TimeUntilGhostReEntersBody, false, false, onReEnterBody);
		_quipTimer = new Timer(QUIP_DELAY, false, false, onQuip);
		_quipCooldownTimer = new Timer(QuipCooldown, false, false, null);
		// Finishing the cooldown at once lets the first quip through, because playQuip refuses to
		// run while the cooldown is not Completed.
		_quipCooldownTimer.complete();
		
		GetComponent<EventNotifier>().Listen(REENTER_BODY_EVENT, this, onReEnterComplete);

		for(int i = 0; i < BossPhases.Length; i++)
		{
			// States are numbered from 1. The threshold comes from the health NPC's life at Awake;
			// for example, 50 percent of 200 life gives RoundToInt(0.5 * 200) = 100.
			_stateHandler.AddState(i + 1, onEnterPhase, null, Mathf.RoundToInt(BossPhases[i].PercentHealthThreshold/100f*_stateHandler.HealthNpcid.life));
		}
		
		GlobalEvents.Listen("boss_dead", this, onBossDied);
	}

	private void Start ()
	{
		GlobalEvents.Listen(DRAI_CAST_EVENT, this, onDraiCast);
		GlobalEvents.Listen("NEMAH_GHOST_DEST", this, onGhostReachedFirstDestination);
	}
	
	private void FixedUpdate ()
	{
		_reEnterBodyTimer.update();
		_quipTimer.update();
		_quipCooldownTimer.update();
	}

	private void onEnterPhase()
	{
		// State 1 maps to BossPhases[0], so any state past the last phase does nothing.
		int phaseIndex = _stateHandler.CurrentState - 1;
		if(phaseIndex >= BossPhases.Length)
		{
			return;
		}

		NemahDraiBossPhase phase = BossPhases[phaseIndex];

		switch(phase.Opponent)
		{
		case NemahDraiOpponent.Ghost:
			onEnterGhostPhase(phase);
			break;
		case NemahDraiOpponent.DraiBody:
		// Any enum value other than Ghost is treated as a body phase.
		default:
			onEnterDraiBodyPhase(phase);
			break;
		}

		for(int i = 0; i < phase.ActivateOnEnter.Length; i++)
		{
			phase.ActivateOnEnter[i].ToggleIfNecessary(true, true);
		}
		for(int i = 0; i < phase.DeactivateOnEnter.Length; i++)
		{
			phase.DeactivateOnEnter[i].ToggleIfNecessary(false, true);
		}
		for(int i = 0; i < phase.CutscenesOnEnter.Length; i++)
		{
			phase.CutscenesOnEnter[i].StartManually();
		}
	}
	
	private void onEnterDraiBodyPhase(NemahDraiBossPhase currentPhaseData)
	{
		// The health bar is retargeted and the boss re-announced only when the opponent changes; a
		// body-to-body transition plays a quip instead.
		if((_stateHandler.HealthNpcid != _draiId))
		{
			_stateHandler.HealthNpcid = _draiId;
			_stateHandler.SetBossSpawned();
		}
		else
		{
			playQuip(EnterNewPhaseQuips, EnterNewPhaseQuipChance, NpcBrain.transform);
		}
		
		NpcBrain.EnterPhase(currentPhaseData.FlyingActionStates, currentPhaseData.GroundActionState);
	}
	
	private void onEnterGhostPhase(NemahDraiBossPhase currentPhaseData)
	{
		if((_stateHandler.HealthNpcid != _ghostId))
		{
			_stateHandler.HealthNpcid = _ghostId;
			_stateHandler.SetBossSpawned();
		}

		// Each ghost phase restarts the full countdown, and the ghost appears at the body's
		// current position.
		_reEnterBodyTimer.resetAndStart();
		GhostBrain.transform.SetPosition2D(NpcBrain.transform.position);
		GhostBrain.gameObject.SetActive(true);
		GhostBrain.ExitCutscene();
	}

	private void onBossDied(EventNotifier.Event e)
	{
		GlobalEvents.SendEvent(new flashEvent(), false);
		gameObject.SetActive(false);
		// Pausing the countdown stops a revival from firing after death.
		_reEnterBodyTimer.Paused = true;
		NpcBrain.DestroyAllProjectiles();
		for(int i = 0; i < RainSpawners.Length; i++)
		{
			RainSpawners[i].StopSpawning(true);
		}
		if(DefeatedCutscene != null)
		{
			DefeatedCutscene.StartManually();
		}
	}
	
	private void onReEnterBody()
	{
		GhostBrain.EnterCutscene();
		// The dive cutscene is moved to the body's x coordinate before it starts.
		GhostDiveCutscene.transform.SetX(NpcBrain.transform.position.x);
		GhostDiveCutscene.StartManually();
	}
	
	private void onReEnterComplete(EventNotifier.Event e)
	{
		playQuip(ReanimateBodyQuips, ReanimateBodyQuipChance, NpcBrain.transform);
		// The body revives with a fraction of its max life, for example 400 * 0.15 = 60.
		_draiId.life = Mathf.RoundToInt(_draiId.maxlife * PercentLifeToRecoverOnReEnter);
		
		NpcBrain.ReturnFromDead();
		// Because states start at 1, state BossPhases.Length - 1 is the second-to-last phase.
		_stateHandler.CurrentState = BossPhases.Length - 1;
	}

	private void onGhostReachedFirstDestination(EventNotifier.Event e)
	{
		playQuip(OnGhostReachedFirstDestinationQuips, GhostReachedDestinationQuipChance, GhostBrain.transform);
	}

	private void onDraiCast(EventNotifier.Event e)
	{
		playQuip(CastSpellQuip, CastQuipChance, NpcBrain.transform);
	}

	private void playQuip(string[] quips, float chance, Transform location)
	{
		// A quip blocked here is dropped, not queued.
		if(quips.Length == 0 || !_quipCooldownTimer.Completed)
		{
			return;
		}

		// With a chance of 1 this always passes, since Random.value never exceeds 1; a chance of
		// 0.2 passes about one call in five.
		if(Random.value <= chance)
		{
			string quip = quips[Random.Range(0, quips.Length)];
			if(!quip.IsEmpty())
			{
				_quipPosition.x = location.position.x;
				_quipPosition.y = location.position.y + 2f;
				_quip = quip;
				// The cooldown only starts in onQuip, so a second quip inside the 0.5 second delay
				// overwrites the text and position, and only the last one is shown.
				_quipTimer.resetAndStart();
			}
		}
	}

	private void onQuip()
	{
		// If no voice is free, the quip is lost but the cooldown still starts.
		Text_manager textManager = CanvasWorld.Instance.GetAvailableVoice(NemahVoice.NPCName);
		if(textManager != null)
		{
			textManager.DisplayText(_quip, QUIP_DURATION, true, false, false, NemahVoice, null);
			textManager.transform.SetPosition2D(_quipPosition);
		}

		_quipCooldownTimer.resetAndStart();
	}

	[System.Serializable]
	public class NemahDraiBossPhase
	{
		public NemahDraiOpponent Opponent;
		public string[] FlyingActionStates;
		public string GroundActionState;
		public SwitchListener[] ActivateOnEnter;
		public SwitchListener[] DeactivateOnEnter;
		public Cutscene_starter[] CutscenesOnEnter;
		public int PercentHealthThreshold = 100;
	}

	public enum NemahDraiOpponent
	{
		DraiBody = 0,
		Ghost = 1,
	}
}
