/*
 * Runs a three-phase boss fight between a ghost, skeletons and a plant. Global events report
 * skeleton spawns and deaths and ghost and plant damage. Falling ghost health moves
 * BossStateHandler from the first-skeletons phase to the thorns phase and then to the plant phase,
 * and entering each phase starts a cutscene. The skeleton timer and the ghost-respawn timer tick
 * only while the ghost is alive and none of four cutscenes is running. Spawning a skeleton means
 * the ghost enters a dive cutscene; after a skeleton dies, the ghost returns at once or after a
 * delay. The fight ends only when both the ghost and the plant reach zero, which sends boss_dead
 * and leads to onBossDead.
 */
using UnityEngine;

public class NemahBossFlowHandler : MonoBehaviour, INemahSkeletonHandler, IPausable {
	public class SkeletonSpawnedEvent : EventNotifier.Event {
		public const string NAME = "NEMAH_SKEL_SPAWN";

		public GameObject SkeletonObject;

		public SkeletonSpawnedEvent(GameObject skeletonObject) {
			Name = NAME;
			SkeletonObject = skeletonObject;
		}
	}

	public class SkeletonDefeatedEvent : EventNotifier.Event {
		public const string NAME = "NEMAH_SKEL_DIED";

		public GameObject SkeletonObject;
		/// <summary>
		/// An eaten skeleton makes the ghost respawn after a delay; a skeleton killed by damage
		/// brings the ghost back at once where it fell.
		/// </summary>
		public bool Eaten; //if true, skeleton died from being eaten. If false, skeleton died from HP loss.

		public SkeletonDefeatedEvent(GameObject skeletonObject, bool eaten) {
			Name = NAME;
			SkeletonObject = skeletonObject;
			Eaten = eaten;
		}
	}

	public class GhostDamagedEvent : EventNotifier.Event {
		public const string NAME = "NEMAH_GHOST_HIT";

		public float PercentLifeRemaining;

		public GhostDamagedEvent(float percentLifeRemaining) {
			Name = NAME;
			PercentLifeRemaining = percentLifeRemaining;
		}
	}

	public class GhostReachedFirstDestinationEvent : EventNotifier.Event {
		public const string NAME = "NEMAH_GHOST_DEST";

		public GhostReachedFirstDestinationEvent() {
			Name = NAME;
		}
	}

	public class PlantDamagedEvent : EventNotifier.Event {
		public const string NAME = "NEMAH_PLANT_HIT";

		public float PercentLifeRemaining;
		public bool WasChoked;

		public PlantDamagedEvent(float percentLifeRemaining, bool wasChoked) {
			Name = NAME;
			PercentLifeRemaining = percentLifeRemaining;
			WasChoked = wasChoked;
		}
	}

	/// <summary>
	/// Awake sets this to this component, and SetNemahHandlerInstance can replace it; whichever
	/// runs last wins.
	/// </summary>
	public static INemahSkeletonHandler Instance { get; private set; }
	public static void SetNemahHandlerInstance(INemahSkeletonHandler handlerInstance) {
		Instance = handlerInstance;
	}

	public Cutscene_starter FirstSkeletonCutscene;
	public Cutscene_starter SkeletonSpawnCutscene;
	public Cutscene_starter GhostDiveCutscene;
	public Cutscene_starter GoddessRumbleCutscene;
	public Cutscene_starter PlantAppearCutscene;
	public Cutscene_starter FinalDiveCutscene;
	public Cutscene_starter FinalCutscene;
	public Cutscene_steps FinalWaitStep;
	public GameObject GhostObject;
	/// <summary>
	/// Indexed by phase number minus one, so it needs one entry per phase; each entry gives the
	/// minimum and maximum seconds.
	/// </summary>
	public Vector2[] TimeBetweenSkeletonSpawns;

	/// <summary>
	/// These thresholds are fractions of the ghost's life: below 0.7 the thorns phase begins, and
	/// below 0.4 the plant phase begins.
	/// </summary>
	public float HealthForThornsPhase = 0.7f;
	public float HealthForPlantPhase = 0.4f;
	public float PostEatenRespawnDelay = 2;

	public GroundThornsController ThornsController;
	public NemahPlantController PlantController;
	public NPCID PlantNpcid;
	public NPCVoiceType NemahVoice;
	public string[] OnChokeQuips;
	public string[] OnSkeletonSpawnedQuips;
	public string[] OnGhostReachedDestinationQuips;

	public const int FIRST_SKELETONS_PHASE = 1;
	public const int THORNS_PHASE = 2;
	public const int PLANT_PHASE = 3;

	private const float QUIP_DURATION = 2f;
	private const float QUIP_DELAY = 0.5f;

	private BossStateHandler _stateHandler;
	private NPCNemahBossGhostBrain _ghostBrain;

	private Timer _skeletonSpawnTimer;
	private Timer _ghostSpawnTimer;
	private Vector2 _ghostSpawnPosition;

	private bool _ghostKilled;
	private bool _plantKilled;

	private Timer _quipTimer;
	private Vector2 _quipPosition;
	private string _quip;

	private const string GODDESS_RUMBLE_COMPLETE = "rumble_done";
	private const string PLANT_APPEAR_COMPLETE = "plant_appear_done";
	private const string PLANT_DEATH_COMPLETE = "plant_death_done";

	private const float PLANT_PHASE_THORNS_MULT = 1.5f;
	private const float FINAL_PLANT_INTERVAL_MULT = 0.7f;

	public GameObject MostRecentSkeleton { get; private set; }
	
	void Awake() {
		//components
		_stateHandler = GetComponent<BossStateHandler>();
		_ghostBrain = GhostObject.GetComponent<NPCNemahBossGhostBrain>();

		//timers
		_skeletonSpawnTimer = new Timer(1, false, false, spawnSkeleton); //delayed until after the first skels are defeated

		_ghostSpawnTimer = new Timer(PostEatenRespawnDelay, false, false, spawnGhost); //timer gets set when a skeleton is eaten

		_quipTimer = new Timer(QUIP_DELAY, false, false, onQuip);

		//state handler
		_stateHandler.AddState(FIRST_SKELETONS_PHASE, enterFirstSkeletonsPhase, null, -1);
		_stateHandler.AddState(THORNS_PHASE, enterThornsPhase, null, -1);
		_stateHandler.AddState(PLANT_PHASE, enterPlantPhase, null, -1);

		//events
		GlobalEvents.Listen(SkeletonSpawnedEvent.NAME, this, onSkeletonSpawned);
		GlobalEvents.Listen(SkeletonDefeatedEvent.NAME, this, onSkeletonDefeated);
		GlobalEvents.Listen(GhostDamagedEvent.NAME, this, onGhostDamaged);
		GlobalEvents.Listen(PlantDamagedEvent.NAME, this, onPlantDamaged);
		GlobalEvents.Listen(GhostReachedFirstDestinationEvent.NAME, this, onGhostReachedFirstDestination);

		GlobalEvents.Listen("boss_dead", this, onBossDead);

		EventNotifier notifier = GetComponent<EventNotifier>();
		notifier.Listen(GODDESS_RUMBLE_COMPLETE, this, onGoddesRumbleCutsceneComplete);
		notifier.Listen(PLANT_APPEAR_COMPLETE, this, onPlantAppearCutsceneComplete);
		notifier.Listen(PLANT_DEATH_COMPLETE, this, onPlantDeathComplete);

		Instance = this;
	}

	void FixedUpdate() {
		// The quip timer always ticks, so quips still appear during cutscenes.
		_quipTimer.update();
		// The spawn timers freeze during these cutscenes, so their waits count only time spent in
		// open play.
		if(!_ghostKilled && !GhostDiveCutscene.isON && !GoddessRumbleCutscene.isON && !PlantAppearCutscene.isON && !SkeletonSpawnCutscene.isON) {
			_skeletonSpawnTimer.update();
			_ghostSpawnTimer.update();
		}
	}

	private void onBossDead(EventNotifier.Event e) {
		// Both cutscenes are stopped before this object disables itself. This stops FixedUpdate,
		// so neither spawn timer can restart the fight during the final cutscene.
		GhostDiveCutscene.isON = false;
		GhostDiveCutscene.gameObject.SetActive(false);
		SkeletonSpawnCutscene.isON = false;
		SkeletonSpawnCutscene.gameObject.SetActive(false);
		GameObject skel = MostRecentSkeleton;
		if(skel != null) {
			Destroy(skel);
		}
		gameObject.SetActive(false);
		_ghostBrain.EnterCutscene();
		FinalCutscene.StartManually();
		ThornsController.RemoveAllThorns();
	}
	
	private void onSkeletonSpawned(EventNotifier.Event e) {
		MostRecentSkeleton = ((SkeletonSpawnedEvent)e).SkeletonObject;

		if(OnSkeletonSpawnedQuips.Length > 0) {
			string quip = OnSkeletonSpawnedQuips[Random.Range(0, OnSkeletonSpawnedQuips.Length)];
			if(!quip.IsEmpty()) {
				_quipPosition.x = MostRecentSkeleton.transform.position.x;
				_quipPosition.y = MostRecentSkeleton.transform.position.y + 2;
				_quip = quip;
				_quipTimer.resetAndStart();
			}
		}
	}
	
	private void onSkeletonDefeated(EventNotifier.Event e) {
		var eventCast = (SkeletonDefeatedEvent)e;

		if(!eventCast.Eaten) {
			//skeleton was beaten through health, ghost appears where it fell
			_ghostSpawnPosition = eventCast.SkeletonObject.transform.position;
			spawnGhost();
		}
		else {
			//ghost has to respawn
			_ghostSpawnPosition = (PlantController.PlantObject != null ? PlantController.PlantObject.transform.parent.position : eventCast.SkeletonObject.transform.position);
			_ghostSpawnTimer.resetAndStart();
		}
	}

	private void spawnGhost() {
		//move ghost to its spawn position
		GhostObject.transform.SetPosition2D(_ghostSpawnPosition);
		GhostObject.SetActive(true);
		_ghostBrain.ExitCutscene();

		//reset skeleton timer
		resetSkeletonTimer();
	}

	private void onGhostDamaged(EventNotifier.Event e) {
		float health = ((GhostDamagedEvent)e).PercentLifeRemaining;
		// Each hit checks only the current phase's threshold, so phases advance one at a time. A
		// first-phase hit from 0.8 to 0.3 moves only to thorns, and a later hit is needed for the
		// plant phase.
		switch(_stateHandler.CurrentState) {
			case FIRST_SKELETONS_PHASE:
			{
				if(health < HealthForThornsPhase) {
					_stateHandler.CurrentState = THORNS_PHASE;
				}

				break;
			}

			case THORNS_PHASE:
			{
				if(health < HealthForPlantPhase) {
					_stateHandler.CurrentState = PLANT_PHASE;
				}

				break;
			}

			case PLANT_PHASE:
			{
				if(health <= 0) {
					_stateHandler.HealthNpcid = null;
					// This flag halts both spawn timers in FixedUpdate.
					_ghostKilled = true;
					
					if(!checkDefeat()) {
						//restore thorn timing and speed up plant spawns for the rest of the fight
						ThornsController.TotalSpawnSequenceDuration /= PLANT_PHASE_THORNS_MULT;
						PlantController.SpawnIntervalRange = new Vector2(PlantController.SpawnIntervalRange.x * FINAL_PLANT_INTERVAL_MULT, PlantController.SpawnIntervalRange.y * FINAL_PLANT_INTERVAL_MULT);

						_ghostBrain.EnterCutscene();
						FinalDiveCutscene.StartManually();
					}
				}

				break;
			}
		}
	}

	private void onPlantDamaged(EventNotifier.Event e) {
		// Plant damage outside the plant phase is ignored.
		if(_stateHandler.CurrentState == PLANT_PHASE) {
			var eventCast = (PlantDamagedEvent)e;

			if(eventCast.PercentLifeRemaining <= 0) {
				_plantKilled = true;
				PlantController.enabled = false;
				if(!checkDefeat()) {
					//stop spawning ground thorns while the final cutscene plays
					ThornsController.Pause();
					ThornsController.enabled = false; //don't let it Update() in case it spawns something;
				}
			}
			else if(eventCast.WasChoked && OnChokeQuips.Length > 0) {
				string quip = OnChokeQuips[Random.Range(0, OnChokeQuips.Length)];
				if(!quip.IsEmpty()) {
					_quipPosition.x = PlantNpcid.transform.position.x;
					_quipPosition.y = PlantNpcid.transform.position.y + 2;
					_quip = quip;
					_quipTimer.resetAndStart();
				}
			}
		}
	}

	private void onQuip() {
		//find voicebox
		Text_manager textMan = CanvasWorld.Instance.GetAvailableVoice(NemahVoice.NPCName);
		// When no voice box is free, the quip is dropped.
		if(textMan != null) {
			textMan.DisplayText(
				_quip,
				QUIP_DURATION,
				true,
				false,
				false,
				NemahVoice
			);
			
			//set voice position
			textMan.transform.SetPosition2D(_quipPosition);
		}
	}
	
	private void onGhostReachedFirstDestination(EventNotifier.Event e) {
		if(OnGhostReachedDestinationQuips.Length > 0) {
			string quip = OnGhostReachedDestinationQuips[Random.Range(0, OnGhostReachedDestinationQuips.Length)];
			if(!quip.IsEmpty()) {
				_quipPosition.x = GhostObject.transform.position.x;
				_quipPosition.y = GhostObject.transform.position.y + 2;
				_quip = quip;
				_quipTimer.resetAndStart();
			}
		}
	}

	private void enterFirstSkeletonsPhase() {
		FirstSkeletonCutscene.StartManually();
	}

	private void enterThornsPhase() {
		_ghostBrain.EnterCutscene();
		GoddessRumbleCutscene.StartManually();
	}

	private void enterPlantPhase() {
		GlobalEvents.SendEvent(new flashEvent());
		ThornsController.RemoveAllThorns();
		_ghostBrain.EnterCutscene();
		ThornsController.Pause();
		PlantAppearCutscene.StartManually();
		// Entering this phase multiplies the thorn spawn duration by 1.5; the final ghost kill
		// divides it back.
		ThornsController.TotalSpawnSequenceDuration *= PLANT_PHASE_THORNS_MULT; //make more bushes spawn, so we can catch them over the usually longer wait time
	}

	private void spawnSkeleton() {
		_ghostBrain.EnterCutscene();
		GhostDiveCutscene.StartManually();
	}

	private void onGoddesRumbleCutsceneComplete(EventNotifier.Event e) {
		ThornsController.Run();
		// The skeleton timer is paused and one skeleton spawns at once; the next ghost spawn
		// restarts the timer through resetSkeletonTimer.
		_skeletonSpawnTimer.Paused = true;
		spawnSkeleton();
	}

	private void onPlantAppearCutsceneComplete(EventNotifier.Event e) {
		PlantController.Run();
		ThornsController.Run();
		_skeletonSpawnTimer.Paused = true;
		spawnSkeleton();
		// Sends a boss-spawn event for the plant's object once the plant is running.
		GlobalEvents.SendEvent(new bossspawn_event(PlantNpcid.gameObject, true));
	}

	private void onPlantDeathComplete(EventNotifier.Event e) {
		//shorten the final wait of the cutscene
		if(FinalWaitStep.event_duration > 0.25f) {
			FinalWaitStep.event_duration = 0.25f;
		}
	}
	
	private void resetSkeletonTimer() {
		// Phases 1 to 3 map to indices 0 to 2.
		var spawnTime = TimeBetweenSkeletonSpawns[_stateHandler.CurrentState - 1];
		_skeletonSpawnTimer.reset(Random.Range(spawnTime.x, spawnTime.y));
		_skeletonSpawnTimer.start();
	}
	
	private bool checkDefeat() {
		// Both flags must be set, in either order; only the second death sends the flash and
		// boss_dead events.
		if(_ghostKilled && _plantKilled) {
			GlobalEvents.SendEvent(new flashEvent());
			GlobalEvents.SendEvent(new boss_dead());
			return true;
		}

		return false;
	}
}
