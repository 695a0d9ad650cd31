/*
 * Runs the Vorga boss fight as a chain of BossStateHandler states, one per BossPhases entry, each
 * entered at a health threshold scaled from a percentage. When the handler enters a state,
 * onEnterPhase maps the state number back to its phase entry. It points the handler's health
 * tracking at Vorga, passes the phase's action state to VorgaBrain, toggles the listed switches
 * and starts the phase cutscenes. The quip methods store a random line and a position, and a short
 * timer ticked in FixedUpdate shows them. A "boss_dead" global event ends the fight: it flashes,
 * disables this object, clears projectiles and minions and starts DefeatedCutscene.
 */
using UnityEngine;
using NaughtyAttributes;

public class VorgaBossPhaseHandler : MonoBehaviour, IPausable
{
    public VorgaBossPhase[] BossPhases;
    public VorgaBossBrain VorgaBrain;
    public Cutscene_starter DefeatedCutscene;
    public NPCVoiceType VorgaVoice;
    public string[] SummonQuip;
    /// <summary>
    /// Compared against UnityEngine.Random.value in playQuip. Because that value never exceeds 1, a
    /// chance of 1 always plays the quip.
    /// </summary>
    public float SummonQuipChance = 1;
    public string[] DiveForBookQuips;
    public float DiveForBookQuipChance = 1;
    public string[] StunnedQuips;
    public float StunnedQuipChance = 1;

    private BossStateHandler _stateHandler;
    private NPCID _vorgaId;
    private Timer _quipTimer;
    private Vector2 _quipPosition;
    private string _quip;
    private const float QUIP_DELAY = 0.1f;
    private const float QUIP_DURATION = 1.5f;
    /// <summary>
    /// Added to Vorga's y together with a further fixed 2 units. With an offset of 1 and Vorga at y
    /// 3, the text sits at y 6.
    /// </summary>
    public float offset_text_y_position = 1f;

    [System.Serializable]
    public class VorgaBossPhase
    {
        public string VorgaActionState;
        public int PercentHealthThreshold = 100;
        public SwitchListener[] ActivateOnEnter;
        public SwitchListener[] DeactivateOnEnter;
        public Cutscene_starter[] CutscenesOnEnter;
    }

    void Awake()
    {
        _stateHandler = GetComponent<BossStateHandler>();
        _vorgaId = VorgaBrain.GetComponent<NPCID>();

        // Fires onQuip QUIP_DELAY after playQuip calls resetAndStart. It only advances in
        // FixedUpdate.
        _quipTimer = new Timer(QUIP_DELAY, false, false, onQuip);

        for (int i = 0; i < BossPhases.Length; i++)
        {
            // States are numbered from 1, so state i+1 belongs to BossPhases[i]. The threshold is
            // a share of the life of whichever HealthNpcid is set at Awake. For example, 75
            // percent of a life of 200 gives RoundToInt(150) = 150.
            _stateHandler.AddState(i + 1, onEnterPhase, null, Mathf.RoundToInt(BossPhases[i].PercentHealthThreshold / 100f * _stateHandler.HealthNpcid.life));
        }

        GlobalEvents.Listen("boss_dead", this, onBossDied);
    }

    void FixedUpdate()
    {
        _quipTimer.update();
    }

    private void onEnterPhase()
    {
        // Undoes the +1 from Awake. States past the end of BossPhases do nothing.
        int phase = _stateHandler.CurrentState - 1;

        if (phase < BossPhases.Length)
        {
            VorgaBossPhase currentPhaseData = BossPhases[phase];
            onEnterVorgaPhase(currentPhaseData);

            for (int i = 0; i < currentPhaseData.ActivateOnEnter.Length; i++)
            {
                currentPhaseData.ActivateOnEnter[i].ToggleIfNecessary(true);
            }

            for (int i = 0; i < currentPhaseData.DeactivateOnEnter.Length; i++)
            {
                currentPhaseData.DeactivateOnEnter[i].ToggleIfNecessary(false);
            }

            for (int i = 0; i < currentPhaseData.CutscenesOnEnter.Length; i++)
            {
                currentPhaseData.CutscenesOnEnter[i].StartManually();
            }
        }
    }

    private void onEnterVorgaPhase(VorgaBossPhase currentPhaseData)
    {
        // Only the first phase entry finds a different health NPC. It switches tracking to Vorga
        // and calls SetBossSpawned, and later phases skip this because the ids already match.
        if (_stateHandler.HealthNpcid != _vorgaId)
        {
            _stateHandler.HealthNpcid = _vorgaId;
            _stateHandler.SetBossSpawned();
        }

        VorgaBrain.EnterPhase(currentPhaseData.VorgaActionState);
    }

    private void onBossDied(EventNotifier.Event e)
    {
        GlobalEvents.SendEvent(new flashEvent(), false);

        // Deactivating this object stops its FixedUpdate, so a pending quip timer no longer fires.
        gameObject.SetActive(false);

        VorgaBrain.DestroyAllProjectiles();
        VorgaBrain.DestroyAllMinions();

        if (DefeatedCutscene != null)
        {
            DefeatedCutscene.StartManually();
        }
    }

    public void OnSummonQuip()
    {
        playQuip(SummonQuip, SummonQuipChance, VorgaBrain.transform);
    }

    public void OnDiveForBookQuip()
    {
        playQuip(DiveForBookQuips, DiveForBookQuipChance, VorgaBrain.transform);
    }

    public void OnStunnedQuip()
    {
        playQuip(StunnedQuips, StunnedQuipChance, VorgaBrain.transform);
    }

    private void playQuip(string[] quips, float chance, Transform location)
    {
        // An empty list, or a roll above the chance, shows nothing.
        if (quips.Length == 0 || UnityEngine.Random.value > chance)
        {
            return;
        }

        // The int overload of Range excludes its upper bound, so any index of quips can be picked.
        string quip = quips[UnityEngine.Random.Range(0, quips.Length)];

        if (!quip.IsEmpty())
        {
            // The position is taken now, not when the timer fires, so the text appears where Vorga
            // stood when the quip was requested.
            _quipPosition.x = location.position.x;
            _quipPosition.y = location.position.y + offset_text_y_position+2f;
            _quip = quip;
            // A second quip inside the delay overwrites _quip and _quipPosition and restarts the
            // timer. Only the later quip is shown.
            _quipTimer.resetAndStart();
        }
    }

    private void onQuip()
    {
        // When no voice is available, tm is null and the quip is dropped.
        Text_manager tm = CanvasWorld.Instance.GetAvailableVoice(VorgaVoice.NPCName);

        if (tm != null)
        {
            tm.DisplayText(_quip, QUIP_DURATION, true, false, false, VorgaVoice);
            tm.transform.SetPosition2D(_quipPosition);
        }
    }

}
