/*
 * Drives a multi-boss fight by registering one BossStateHandler state per configured phase, each
 * with a health value computed from that phase's percentage. Entering a phase switches which
 * boss's health is tracked and sets the Chtal and wolf-mole brains' behaviour. It also starts
 * cutscenes, stops repeating claws when leaving a claws phase, destroys listed objects and
 * announces the wolf-mole or blob boss the first time. Public On methods are hooked to outside
 * events such as deaths and the wolf-mole reappearing. The blob's death ends the fight.
 */
using UnityEngine;

public class ChtalWolfBossPhaseHandler : MonoBehaviour, IPausable {
    public float RepeatingClawSequenceDuration = 5f;
    public float BumpWolfPosYOffset = -4f;
    public float BumpWolfMaxXMove = .75f;

    [System.Serializable]
    public class ChtalWolfBossPhase {
        public NPCID FocusedNpcid;
        public GeneralChtalBossBrain.ChtalBossPhase ChtalPhase;
        public int WolfMoleActionState;
        /// <summary>
        /// Percentage of the previous phase's focused NPC life (Chtal's for the first phase) used
        /// to compute this phase's value.
        /// </summary>
        public int PercentHealthThreshold = 100;
        public Cutscene_starter[] CutscenesOnEnter;
        public bool ClawsRepeating;
        public GameObject[] ObjectsToDestroy;
    }

    public enum ChtalWolfBossFocus {
        Chtal = -1,
        WolfMole = 1
    }

    [System.Serializable]
    public class ChtalWolfToggleFocusEvent : UnityEngine.Events.UnityEvent<ChtalWolfBossFocus> { }

    public ChtalWolfBossPhase[] Phases;
    public GeneralChtalBossBrain ChtalBrain;
    public NPCWolfMoleBossBrain WolfMoleBrain;
    public GeneralAncientBlobBrain BlobBossBrain;
    public WolfmolebossClawsController ClawsController;
    public WolfmoleBossDigFlowHandler DigController;
    public Cutscene_starter ChtalLeavesCutscene;
    public Cutscene_starter DefeatedCutscene;
    public HitboxFrameVisualizer[] PlatformKnockdownRegions;
    public ChtalWolfToggleFocusEvent OnBossFocusToggled;

    BossStateHandler _stateHandler;
    NPCID _chtalId, _wolfMoleId, _blobBossId;
    bool _chtalKilled, _wolfKilled, _blobKilled, _wolfStarted, _blobStarted;

    void Awake() {
        _stateHandler = GetComponent<BossStateHandler>();
        _chtalId = ChtalBrain.GetComponent<NPCID>();
        ChtalBrain.ThunderOkCheckCallback = checkThunderOk;

        if (WolfMoleBrain != null) {
            _wolfMoleId = WolfMoleBrain.GetComponent<NPCID>();
        }

        if (BlobBossBrain != null) {
            _blobBossId = BlobBossBrain.GetComponent<NPCID>();
        }

        // Each value is based on the life of the NPC focused in the previous phase, starting with
        // Chtal, read at Awake. Example: Chtal life 200 and phase 1 at 75% gives RoundToInt(0.75 *
        // 200) = 150. If phase 1 focuses a wolf-mole of life 120 and phase 2 is at 50%, phase 2
        // gets 60.
        var previousMaxHealhtNpcid = _chtalId;
        for (int i = 0; i < Phases.Length; i++) {
            _stateHandler.AddState(i + 1, onEnterPhase, null, Mathf.RoundToInt(Phases[i].PercentHealthThreshold / 100f * previousMaxHealhtNpcid.life));
            previousMaxHealhtNpcid = Phases[i].FocusedNpcid;
        }
    }

    void onEnterPhase() {
        // States are numbered from 1, so subtracting 1 gives the phase index. A state beyond the
        // phase list does nothing here.
        var phaseIndex = _stateHandler.CurrentState - 1;
        if (phaseIndex < Phases.Length) {
            var phase = Phases[phaseIndex];
            _stateHandler.HealthNpcid = phase.FocusedNpcid;
            applyFocus();

            for (int i = 0; i < phase.CutscenesOnEnter.Length; i++) {
                phase.CutscenesOnEnter[i].StartManually();
            }

            // Claws are stopped, and the dig forced to surface, only on the step from a
            // repeating-claws phase into one without. Consecutive claws phases keep them running.
            if (!phase.ClawsRepeating && phaseIndex > 0 && Phases[phaseIndex - 1].ClawsRepeating) {
                ClawsController.StopRepeatingClawSequence();
                DigController.ForceExitGround();
            }

            for (int i = 0; i < phase.ObjectsToDestroy.Length; i++) {
                if (phase.ObjectsToDestroy[i] != null) {
                    Destroy(phase.ObjectsToDestroy[i]);
                }
            }

            // At most one announcement per phase entry. The wolf-mole, if present, is announced on
            // the first phase entered. The blob is announced on entering a phase focused on it,
            // which also disables the Chtal brain.
            if (!_wolfStarted && WolfMoleBrain != null) {
                _wolfStarted = true;
                GlobalEvents.SendEvent(new bossspawn_event(WolfMoleBrain.gameObject, true), false);
            } else if (!_blobStarted && phase.FocusedNpcid == _blobBossId) {
                _blobStarted = true;
                GlobalEvents.SendEvent(new bossspawn_event(BlobBossBrain.gameObject, true), false);
                ChtalBrain.enabled = false;
            }
        }
    }

    public void OnChangeFocus() {
        var phaseIndex = _stateHandler.CurrentState - 1;
        if (phaseIndex < Phases.Length && Phases[phaseIndex].ClawsRepeating) {
            // Repeating claw sequences restart after a focus change only while the current phase
            // has ClawsRepeating.
            ClawsController.StartRepeatingSequences(.5f, RepeatingClawSequenceDuration);
        }
    }

    public void OnChtalDeath() {
        // Guarded so the leaves cutscene plays once, even though onBossDied calls this again at
        // the end of the fight.
        if (!_chtalKilled) {
            _chtalKilled = true;

            if (ChtalLeavesCutscene != null) {
                ChtalLeavesCutscene.StartManually();
            }
        }
    }

    public void OnWolfDeath() {
        _wolfKilled = true;
    }

    public void OnBlobDeath() {
        _blobKilled = true;

        onBossDied();
    }

    public void OnWolfReappearComplete() {
        // When Chtal can be knocked down, finds the first knockdown region containing both the
        // wolf-mole and Chtal, and bumps the shakey platform closest to that region in x. The
        // wolf-mole is placed BumpWolfPosYOffset below it, Chtal is knocked down, and the
        // wolf-mole is forced to dive again toward the player.
        if (ChtalBrain.CanKnockdown()) {
            for (int i = 0; i < PlatformKnockdownRegions.Length; i++) {
                var region = PlatformKnockdownRegions[i];
                if (region.Data.Contains(region.transform.position, WolfMoleBrain.transform.position) && region.Data.Contains(region.transform.position, ChtalBrain.transform.position)) {
                    // Example: region at x 3 with platforms at x 0 and 5 gives distances 3 and 2,
                    // so the platform at x 5 is bumped. With no platforms, the region itself is
                    // used.
                    var minXDist = 9999f;
                    ShakeyPlatformVisualizer minPlatform = null;
                    for(int j = 0; j < DigController.ShakeyPlatforms.Length; j++) {
                        var platform = DigController.ShakeyPlatforms[j];
                        var xDist = Mathf.Abs(region.transform.position.x - platform.transform.position.x);
                        if (xDist < minXDist) {
                            minXDist = xDist;
                            minPlatform = platform;
                        }
                    }

                    Vector2 pos;
                    if (minPlatform != null) {
                        minPlatform.StartBump();
                        // Approach moves the wolf-mole's x toward the platform with
                        // BumpWolfMaxXMove as its step.
                        pos.x = WolfMoleBrain.transform.position.x.Approach(minPlatform.transform.position.x, BumpWolfMaxXMove);
                        pos.y = minPlatform.transform.position.y + BumpWolfPosYOffset;
                    } else {
                        pos.x = WolfMoleBrain.transform.position.x.Approach(region.transform.position.x, BumpWolfMaxXMove);
                        pos.y = region.transform.position.y + BumpWolfPosYOffset;
                    }

                    ChtalBrain.OnKnockDown();
                    WolfMoleBrain.transform.SetPosition2D(pos);
                    WolfMoleBrain.OverrideReappearType(NPCWolfMoleBossBrain.ReappearType.DiveAgainTowardPlayer, NPCWolfMoleBossBrain.PostDiveType.ReappearFarFromPlayerLongDelay, true);
                    // Stops at the first matching region, so there is one knockdown per
                    // reappearance.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Passed to Chtal's brain in Awake; thunder is refused while a claws sequence runs.
    /// </summary>
    bool checkThunderOk() {
        return !ClawsController.IsRunning;
    }

    void applyFocus() {
        var phase = Phases[_stateHandler.CurrentState - 1];
        ChtalBrain.EnterPhase(phase.ChtalPhase);
        // A WolfMoleActionState of 0 or less leaves the wolf-mole unchanged. The second argument
        // is true when the phase focuses on an NPC other than the wolf-mole.
        if (WolfMoleBrain != null && phase.WolfMoleActionState > 0) {
            WolfMoleBrain.EnterActionState(phase.WolfMoleActionState, phase.FocusedNpcid != _wolfMoleId);
        }
    }

    /// <summary>
    /// Announces the end and deactivates this object. It then runs the Chtal-leaves path in case
    /// Chtal was never killed, relying on that path's guard to run once, and finally the defeat
    /// cutscene.
    /// </summary>
    void onBossDied() {
        GlobalEvents.SendEvent(new boss_dead(), false);
        GlobalEvents.SendEvent(new flashEvent(), false);
        gameObject.SetActive(false);
        OnChtalDeath();

        if (DefeatedCutscene != null) {
            DefeatedCutscene.StartManually();
        }
    }
}
