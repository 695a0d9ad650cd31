/*
 * Coordinates a fight against an ogre and a ghost that periodically dives into skeletons. Awake
 * registers the phases, subscribes to skeleton, ghost, ogre and boss_dead events, and registers
 * itself with NemahBossFlowHandler. The skeleton timer's expiry plays the dive cutscene. When a
 * skeleton dies, the ghost reappears where it fell and the timer restarts with the current phase's
 * random range. Defeat needs both _ghostKilled and _ogreKilled; the first death only enables
 * minion spawning, and the second sends boss_dead, whose handler shuts down cutscenes, minions and
 * the last skeleton.
 */
using UnityEngine;

public class NemahOgreBossPhaseHandler : MonoBehaviour, INemahSkeletonHandler, IPausable
{
	public NemahOgreBossPhase[] Phases;
	public PlatformLevelsAccessor PlatformLevels;
	public Cutscene_starter FirstSkeletonCutscene;
	public Cutscene_starter SkeletonSpawnCutscene;
	public Cutscene_starter GhostDiveCutscene;
	public Cutscene_starter GhostDeathCutscene;
	public Cutscene_starter OgreDeathCutscene;
	public Cutscene_starter FinalCutscene;
	public OgreBossMinionSpawnController MinionSpawnController;
	
	public GameObject GhostObject;
	public OgreBossBrain OgreBossBrain;

	public GameObject MostRecentSkeleton { get; private set; }
	
	/// <summary>
	/// Holds one range per phase, indexed by state minus 1, with x as the minimum and y as the
	/// maximum number of seconds.
	/// </summary>
	public Vector2[] TimeBetweenSkeletonSpawns;

	public NPCVoiceType NemahVoice;
	public string[] OnSkeletonSpawnedQuips;
	public string[] OnGhostReachedDestinationQuips;

	private BossStateHandler _stateHandler;
	private NPCNemahBossGhostBrain _ghostBrain;
	private NPCID _ghostNpcid;
	private NPCID _ogreNpcid;
	private Timer _skeletonSpawnTimer;
	private Vector2 _ghostSpawnPosition;

	private Timer _quipTimer;
	private Vector2 _quipPosition;
	private string _quip;
	private bool _ghostKilled;
	private bool _ogreKilled;

	public const int FIRST_SKELETONS_PHASE = 1;
	private const float QUIP_DURATION = 2f;
	private const float QUIP_DELAY = 0.5f;

	private void Awake()
	{
		_stateHandler = GetComponent<BossStateHandler>();		
		_ghostBrain = GhostObject.GetComponent<NPCNemahBossGhostBrain>();
		_ghostNpcid = GhostObject.GetComponent<NPCID>();
		_ogreNpcid = OgreBossBrain.GetComponent<NPCID>();
		
		// The one-second duration is replaced whenever resetSkeletonTimer runs.
		_skeletonSpawnTimer = new Timer(1f, false, false, spawnSkeleton);
		_quipTimer = new Timer(QUIP_DELAY, false, false, onQuip);
		
		for(int i = 0; i < Phases.Length; i++)
		{
			// Each phase is registered with -1 instead of a health-based threshold, so
			// PercentHealthThreshold is not read in this class.
			_stateHandler.AddState(i + 1, enterPhase, null, -1);
		}
		
		GlobalEvents.Listen("NEMAH_SKEL_SPAWN", this, onSkeletonSpawned);
		GlobalEvents.Listen("NEMAH_SKEL_DIED", this, onSkeletonDefeated);
		GlobalEvents.Listen("NEMAH_GHOST_HIT", this, onGhostDamaged);
		GlobalEvents.Listen("NEMAH_GHOST_DEST", this, onGhostReachedFirstDestination);
		GlobalEvents.Listen("OGRE_SPAWN", this, onOgreSpawn);
		GlobalEvents.Listen("boss_dead", this, onBossDead);

		NemahBossFlowHandler.SetNemahHandlerInstance(this);
	}

	private void onOgreSpawn(EventNotifier.Event e)
	{
		NPCOgreBrain.SpawnEvent spawnEvent = e as NPCOgreBrain.SpawnEvent;
		spawnEvent.Spawned.PlatformLevels = PlatformLevels;
	}

	private void Start()
	{
		GlobalEvents.SendEvent(new bossspawn_event(OgreBossBrain.gameObject, true), false);
	}

	private void FixedUpdate()
	{
		_quipTimer.update();
		
		// Skeleton spawning is frozen after the ghost dies and while either cutscene is playing,
		// so dives never overlap.
		if(!_ghostKilled && !GhostDiveCutscene.isON && !SkeletonSpawnCutscene.isON)
		{
			_skeletonSpawnTimer.update();
		}

		if(MinionSpawnController.CanSpawnMinion())
		{
			MinionSpawnController.SpawnOgreBombers();
		}
	}

	public void OnOgreDead()
	{
		// This guard keeps a repeated death report from replaying the cutscene or re-enabling
		// minions.
		if(!_ogreKilled)
		{
			_ogreKilled = true;
			if(OgreDeathCutscene != null)
			{
				OgreDeathCutscene.StartManually();
			}

			// The first of the two deaths enables minions; the second triggers defeat instead.
			if(!checkDefeat())
			{
				spawnSingleDeathMinions();
			}
		}
	}

	public void OnGhostDead()
	{
		if(!_ghostKilled)
		{
			_ghostKilled = true;

			if(GhostDeathCutscene != null)
			{
				GhostDeathCutscene.StartManually();
			}

			if(!checkDefeat())
			{
				spawnSingleDeathMinions();
			}
		}
	}

	private void spawnSingleDeathMinions()
	{
		MinionSpawnController.EnableSpawning(true, true);
	}

	private void onBossDead(EventNotifier.Event e)
	{
		// Both cutscenes are forced off, so no dive or skeleton spawn continues past defeat.
		GhostDiveCutscene.isON = false;
		GhostDiveCutscene.gameObject.SetActive(false);
		
		SkeletonSpawnCutscene.isON = false;
		SkeletonSpawnCutscene.gameObject.SetActive(false);

		MinionSpawnController.EnableSpawning(false, false);
		MinionSpawnController.HaltCutscenes();

		GameObject mostRecentSkeleton = MostRecentSkeleton;
		if(mostRecentSkeleton != null)
		{
			Destroy(mostRecentSkeleton);
		}
		// Deactivating this object stops FixedUpdate, which freezes every timer here.
		gameObject.SetActive(false);
		_ghostBrain.EnterCutscene();
		if(FinalCutscene != null)
		{
			FinalCutscene.StartManually();
		}
	}
	
	private void onSkeletonSpawned(EventNotifier.Event e)
	{
		NemahBossFlowHandler.SkeletonSpawnedEvent spawnEvent = e as NemahBossFlowHandler.SkeletonSpawnedEvent;

		MostRecentSkeleton = spawnEvent.SkeletonObject;
		MostRecentSkeleton.GetComponent<NPCNemahBossSkeletonBrain>().PlatformLevels = PlatformLevels;

		// Unlike the ghost events, this quip has no chance roll and no cooldown; it plays whenever
		// the array is non-empty and the picked line is not empty.
		if(OnSkeletonSpawnedQuips.Length != 0)
		{
			string quip = OnSkeletonSpawnedQuips[Random.Range(0, OnSkeletonSpawnedQuips.Length)];
			if(!quip.IsEmpty())
			{
				_quipPosition.x = MostRecentSkeleton.transform.position.x;
				_quipPosition.y = MostRecentSkeleton.transform.position.y + 2f;
				_quip = quip;
				_quipTimer.resetAndStart();
			}
		}
	}
	
	private void onSkeletonDefeated(EventNotifier.Event e)
	{
		NemahBossFlowHandler.SkeletonDefeatedEvent defeatEvent = e as NemahBossFlowHandler.SkeletonDefeatedEvent;
		// The ghost respawn point is the defeated skeleton's position.
		_ghostSpawnPosition = defeatEvent.SkeletonObject.transform.position;
		
		spawnGhost();
	}
	
	private void spawnGhost()
	{
		GhostObject.transform.SetPosition2D(_ghostSpawnPosition);
		GhostObject.SetActive(true);
		_ghostBrain.ExitCutscene();
		resetSkeletonTimer();
	}
	
	private void onGhostDamaged(EventNotifier.Event e)
	{
		// Hits that arrive after the ghost is flagged dead are ignored.
		if(_ghostKilled)
		{
			return;
		}

		NemahBossFlowHandler.GhostDamagedEvent damageEvent = e as NemahBossFlowHandler.GhostDamagedEvent;
		if(damageEvent.PercentLifeRemaining <= 0f)
		{
			OnGhostDead();
		}
	}

	private void onQuip()
	{
		Text_manager textManager = CanvasWorld.Instance.GetAvailableVoice(NemahVoice.NPCName);
		if(textManager != null)
		{
			textManager.DisplayText(_quip, QUIP_DURATION, true, false, false, NemahVoice, null);
			textManager.transform.SetPosition2D(_quipPosition);
		}
	}

	private void onGhostReachedFirstDestination(EventNotifier.Event e)
	{
		if(OnGhostReachedDestinationQuips.Length != 0)
		{
			string quip = OnGhostReachedDestinationQuips[Random.Range(0, OnGhostReachedDestinationQuips.Length)];
			if(!quip.IsEmpty())
			{
				_quipPosition.x = GhostObject.transform.position.x;
				_quipPosition.y = GhostObject.transform.position.y + 2f;
				_quip = quip;
				_quipTimer.resetAndStart();
			}
		}
	}
	
	private void enterPhase()
	{
		// State 1 maps to Phases[0].
		NemahOgreBossPhase phase = Phases[_stateHandler.CurrentState - 1];
		if(phase.SpawnFirstSkeleton)
		{
			FirstSkeletonCutscene.StartManually();
		}
		
		OgreBossBrain.EnterActionState(phase.OgreActionState, phase.ResetOgreState, phase.InitialOgreActionDelay);
	}
	
	private void spawnSkeleton()
	{
		_ghostBrain.EnterCutscene();
		GhostDiveCutscene.StartManually();
	}
	
	private void resetSkeletonTimer()
	{
		// For example, a range of (4, 8) gives a uniform random wait between 4 and 8 seconds.
		Vector2 timeRange = TimeBetweenSkeletonSpawns[_stateHandler.CurrentState - 1];
		_skeletonSpawnTimer.reset(Random.Range(timeRange.x, timeRange.y));
		_skeletonSpawnTimer.start();
	}

	private bool checkDefeat()
	{
		if(_ghostKilled && _ogreKilled)
		{
			GlobalEvents.SendEvent(new flashEvent(), false);
			GlobalEvents.SendEvent(new boss_dead(), false);
			return true;
		}
		return false;
	}

	[System.Serializable]
	public class NemahOgreBossPhase
	{
		public int PercentHealthThreshold;
		public int OgreActionState;
		public bool ResetOgreState;
		public float InitialOgreActionDelay;
		public bool SpawnFirstSkeleton;
	}
}
