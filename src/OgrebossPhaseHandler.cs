/*
 * Runs the ogre boss fight phase by phase. Awake registers one BossStateHandler state per
 * OgreBossPhase, numbered from 1, with a health threshold that is that phase's percentage of
 * HealthNpcid.life. The handler calls onEnterPhase on entering any of them. onEnterPhase looks up
 * the phase for the current state and applies its minion, bomber, blade, action state, switch,
 * path, cutscene and mob-clearing settings in that order. On "boss_dead" it stops the spawners,
 * bombs and bomber cutscenes, broadcasts REMOVE_MOBS, deactivates its own object and plays the
 * defeat cutscene.
 */
using System;
using UnityEngine;

public class OgrebossPhaseHandler : MonoBehaviour, IPausable
{
    public OgreBossPhase[] OgreBossPhases;

    public OgreBossBrain NpcBrain;

    public OgreBossBladeSpawnController BladeSpawnController;

    public OgreBossMinionSpawnController MinionSpawnController;

    public Cutscene_starter DefeatedCutscene;

    private BossStateHandler _stateHandler;

    /// <summary>
    /// Broadcast as a plain event both when a phase clears mobs and when the boss dies.
    /// </summary>
    public const string REMOVE_MOBS_EVENT = "REMOVE_MOBS";

    private void Awake()
    {
        _stateHandler = GetComponent<BossStateHandler>();
        for(int i = 0; i < OgreBossPhases.Length; i++)
        {
            // States start at 1 so that onEnterPhase can map back with minus one. Example:
            // threshold 50 with life 300 gives 150.
            _stateHandler.AddState(i + 1, onEnterPhase, null, Mathf.RoundToInt((OgreBossPhases[i].PercentHealthThreshold/100f) * _stateHandler.HealthNpcid.life));
        }
        GlobalEvents.Listen("boss_dead", this, onBossDied);
    }

    private void FixedUpdate()
    {
    }


    private void onEnterPhase()
    {
        // State n reads array index n - 1, and the bounds check skips any state with no matching
        // phase.
        int phaseToRead = (_stateHandler.CurrentState - 1);
        if (phaseToRead < OgreBossPhases.Length)
        {
            OgreBossPhase phase = OgreBossPhases[phaseToRead];
            // Auto-start is always false here, so kills never restart the minion cooldown in these
            // phases.
            MinionSpawnController.EnableSpawning(phase.MinionsSpawnOnLavaSwitches, false);
            if(phase.SpawnOgreBombers)
            {
                MinionSpawnController.SpawnOgreBombers();
            }
            if (phase.AutoSpawnWheelBlades)
            {
                BladeSpawnController.EnableSpawning(phase.WheelBladeSpawnIntervalRange);
            }
            else
            {
                BladeSpawnController.DisableSpawning();
            }

            // The phase's delay and reset flag are passed through unchanged to the brain.
            NpcBrain.EnterActionState(phase.OgreBossActionState, phase.ResetBossBehavior, phase.InitialActionDelay);

            for (int i = 0; i < phase.ActivateOnEnter.Length; i++)
            {
                phase.ActivateOnEnter[i].ToggleIfNecessary(true);
            }
            for (int i = 0; i < phase.DeactivateOnEnter.Length; i++)
            {
                phase.DeactivateOnEnter[i].ToggleIfNecessary(false);
            }
            if (phase.RunBossPathOnEnter != null)
            {
                NpcBrain.RunJumpPath(phase.RunBossPathOnEnter);
            }
            if (phase.CutsceneOnEnter != null)
            {
                phase.CutsceneOnEnter.StartManually();
            }
            if (phase.CutsceneOnEnter2 != null)
            {
                phase.CutsceneOnEnter2.StartManually();
            }
            if(phase.ClearMobs)
            {
                // Wheels are destroyed directly, and other mobs are left to listeners of the
                // event.
                BladeSpawnController.DestroySpawnedWheels();
                GlobalEvents.SendEvent(new EventNotifier.Event(REMOVE_MOBS_EVENT));
            }
        }
    }

    private void onBossDied(EventNotifier.Event e)
    {
        GlobalEvents.SendEvent(new flashEvent());
        BladeSpawnController.OnBossDeath();
        NpcBrain.RemoveActiveBombs();
        // Deactivating this object does not stop this method, so the calls after it still run.
        gameObject.SetActive(false);
        MinionSpawnController.HaltCutscenes();
        GlobalEvents.SendEvent(new EventNotifier.Event(REMOVE_MOBS_EVENT));
        if (DefeatedCutscene != null)
        {
            DefeatedCutscene.StartManually();
        }
    }

    [Serializable]
    public class OgreBossPhase
    {
        /// <summary>
        /// The NPC's state machine state to run in this phase.
        /// </summary>
        public int OgreBossActionState = 1;

        /// <summary>
        /// Percentage of HealthNpcid.life read once in Awake, so 100 means full health at startup.
        /// </summary>
        public int PercentHealthThreshold = 100;

        public bool SpawnOgreBombers = false;

        public bool MinionsSpawnOnLavaSwitches = true;

        public bool AutoSpawnWheelBlades = true;

        public Vector2 WheelBladeSpawnIntervalRange;

        public SwitchListener[] ActivateOnEnter;

        public SwitchListener[] DeactivateOnEnter;

        public PathController RunBossPathOnEnter;

        /// <summary>
        /// Triggers when this phase is reached.
        /// Assume this cutscene never stops before the player
        /// can get to the boss.
        /// </summary>
        public Cutscene_starter CutsceneOnEnter;

        /// <summary>
        /// See above.
        /// </summary>
        public Cutscene_starter CutsceneOnEnter2;

        public float InitialActionDelay = -1;

        /// <summary>
        /// Jumps boss back to their its position
        /// at the start of the state's behavior.
        /// </summary>
        public bool ResetBossBehavior = false;

        /// <summary>
        /// Destroys all blade spawns and mobs.
        /// </summary>
        public bool ClearMobs;
    }
}
