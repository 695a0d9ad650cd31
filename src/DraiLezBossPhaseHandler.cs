/*
 * Runs a multi-phase boss fight with a ground body and a flying book, each driven by its own
 * brain. Awake registers one BossStateHandler state per phase at a health threshold. Each phase
 * entry then switches the tracked health to the body, pushes the phase's action states to both
 * brains, toggles switch listeners and starts cutscenes. Quips are throttled by chance and a
 * cooldown, and play after a short delay through an available voice text manager. When the boss
 * dies, everything shuts down and the defeat cutscene starts.
 */
using System;
using UnityEngine;

public class DraiLezBossPhaseHandler : MonoBehaviour, IPausable
{
    [Serializable]
    public class DraiLezBossPhase
    {
        public string[] BookFlyingActionStates;
        public string DraiGroundActionState;
        public SwitchListener[] ActivateOnEnter;
        public SwitchListener[] DeactivateOnEnter;
        public Cutscene_starter[] CutscenesOnEnter;
        
        /// <summary>
        /// Percent of the tracked NPC's life at which this phase begins.
        /// </summary>
        public int PercentHealthThreshold = 100;
    }

    public DraiLezBossPhase[] BossPhases;
    public NemahDraiBossBrain DraiBrain;
    public NemahDraiBossBrain BookBrain;
    public Cutscene_starter DefeatedCutscene;
    public ProjectileSpawner[] RainSpawners;

    public NPCVoiceType NemahVoice;
    public float QuipCooldown = 3f;
    public float CastQuipChance = .2f;
    public float EnterNewPhaseQuipChance = 1f;
    public string[] CastSpellQuip;
    public string[] EnterNewPhaseQuips;

    BossStateHandler _stateHandler;

    NPCID _draiId;
    
    Timer _quipTimer;
    Timer _quipCooldownTimer;
    Vector2 _quipPosition;
    string _quip;

    const string REENTER_BODY_EVENT = "REENTER_BODY";
    public const string DRAI_CAST_EVENT = "DRAI_BOSS_CAST";
    const float QUIP_DELAY = 0.5f;
    const float QUIP_DURATION = 2f;
    
    void Awake()
    {
        _stateHandler = GetComponent<BossStateHandler>();
        _draiId = DraiBrain.GetComponent<NPCID>();
        _quipTimer = new Timer(QUIP_DELAY, false, false, onQuip);
        _quipCooldownTimer = new Timer(QuipCooldown, false, false, null);
        // Completing the cooldown up front is what lets playQuip's Completed check pass before any
        // quip has played.
        _quipCooldownTimer.complete();

        for (int i = 0; i < BossPhases.Length; i++)
        {
            // States are numbered from 1, so phase i maps to state i + 1. The threshold uses the
            // life of whatever NPC HealthNpcid is during Awake. For example, 60 percent of 250
            // life gives 150.
            _stateHandler.AddState(i + 1, onEnterPhase, null, Mathf.RoundToInt(BossPhases[i].PercentHealthThreshold / 100f * _stateHandler.HealthNpcid.life));
        }

        GlobalEvents.Listen("boss_dead", this, onBossDied);
    }

    void Start()
    {
        GlobalEvents.Listen(DRAI_CAST_EVENT, this, onDraiCast);
    }

    void FixedUpdate()
    {
        _quipTimer.update();
        _quipCooldownTimer.update();
    }

    void onEnterPhase()
    {
        int phaseIndex = _stateHandler.CurrentState - 1;
        // Guards against a state number with no matching phase entry.
        if (phaseIndex < BossPhases.Length)
        {
            DraiLezBossPhase currentPhaseData = BossPhases[phaseIndex];

            onEnterDraiBodyPhase(currentPhaseData);
            
            for (int i = 0; i < currentPhaseData.ActivateOnEnter.Length; i++)
                currentPhaseData.ActivateOnEnter[i].ToggleIfNecessary(true, true);

            for (int i = 0; i < currentPhaseData.DeactivateOnEnter.Length; i++)
                currentPhaseData.DeactivateOnEnter[i].ToggleIfNecessary(false, true);
            
            for (int i = 0; i < currentPhaseData.CutscenesOnEnter.Length; i++) 
                currentPhaseData.CutscenesOnEnter[i].StartManually();
        }
    }

    void onEnterDraiBodyPhase(DraiLezBossPhase currentPhaseData)
    {
        // On the first entry the handler is still tracking another NPC, so health tracking moves
        // to the body and no quip plays. Later entries keep the tracked NPC and may quip.
        if (_stateHandler.HealthNpcid != _draiId)
        {
            _stateHandler.HealthNpcid = _draiId;
            _stateHandler.SetBossSpawned();
        }
        else
        {
            playQuip(EnterNewPhaseQuips, EnterNewPhaseQuipChance, DraiBrain.transform);
        }

        // The body gets only a ground state and the book only flying states.
        DraiBrain.EnterPhase(null, currentPhaseData.DraiGroundActionState);
        BookBrain.EnterPhase(currentPhaseData.BookFlyingActionStates, null);
    }
    
    void onBossDied(EventNotifier.Event e)
    {
        GlobalEvents.SendEvent(new flashEvent());
        
        // Deactivating the object also stops FixedUpdate, so pending quip timers stop advancing.
        gameObject.SetActive(false);
        
        DraiBrain.DestroyAllProjectiles();
        BookBrain.DestroyAllProjectiles();

        for (int i = 0; i < RainSpawners.Length; i++)
        {
            RainSpawners[i].StopSpawning(true);
        }

        if (DefeatedCutscene != null)
        {
            DefeatedCutscene.StartManually();
        }
    }

    void onDraiCast(EventNotifier.Event e)
    {
        playQuip(CastSpellQuip, CastQuipChance, DraiBrain.transform);
    }

    void playQuip(string[] quips, float chance, Transform location)
    {
        // Random.value lies in [0, 1], so a chance of 1 always passes and 0.2 passes about one
        // time in five. The cooldown blocks new quips until onQuip restarts it.
        if (quips.Length == 0 || !_quipCooldownTimer.Completed || UnityEngine.Random.value > chance)
            return;

        string chosenQuip = quips[UnityEngine.Random.Range(0, quips.Length)];
        if (chosenQuip.IsEmpty()) return;
        
        _quipPosition.x = location.position.x;
        // The position is captured now, two units above the target, so the text appears where the
        // speaker was when the quip was chosen rather than where it is after the delay.
        _quipPosition.y = location.position.y + 2;
        _quip = chosenQuip;
        _quipTimer.resetAndStart();
    }
    
    void onQuip()
    {
        Text_manager textMgr = CanvasWorld.Instance.GetAvailableVoice(NemahVoice.NPCName);
        if (textMgr != null)
        {
            textMgr.DisplayText(_quip, QUIP_DURATION, true, false, false, NemahVoice);
            textMgr.transform.SetPosition2D(_quipPosition);
        }
        // The cooldown restarts even when no text manager was free, so a skipped quip still
        // throttles the next one.
        _quipCooldownTimer.resetAndStart();
    }
}
