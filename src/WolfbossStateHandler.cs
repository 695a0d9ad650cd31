/*
 * Runs the wolf-mole boss fight through BossStateHandler states, one per phase. Each phase entry
 * sets minion spawning and the brain's action state. The dig cycle runs in order. OnPreDig plays
 * dig effects where the boss stands. OnPostDig hides the boss and arms _inGroundTimer, running
 * claws for the claw dive types. When the timer fires, exitGround picks a reappear spot and plays
 * effects, and OnExitGroundComplete brings the boss back there. OnKnockDownRocks rotates through
 * the rock spawners, moving one over a location far from the boss and telegraphing before it drops
 * rocks. Platforms are sorted top to bottom once in Awake, and findPlatformForActor searches them
 * for both this class and the brain. The "boss_dead" event stops minions and rocks and plays the
 * defeat cutscene.
 */
using UnityEngine;
using NaughtyAttributes;
using System.Collections.Generic;
using System.Linq;

public class WolfbossStateHandler : MonoBehaviour, IPausable
{
    [SerializeField]
    private WolfmoleBossPhase[] _wolfmoleBossPhases;
    [SerializeField]
    private WolfmoleBossMinionSpawnController _minionSpawnController;
    [SerializeField]
    private PlatformRange[] _platformRanges;
    [SerializeField]
    private Cutscene_starter _digEffects;
    [SerializeField]
    private Cutscene_starter _reappearEffects;
    [SerializeField]
    private GameObject _reappearHoleObject;
    [SerializeField]
    private float _platformReappearBorder = 2;
    [SerializeField]
    private float _reappearDelay = 0.5f;
    [SerializeField]
    private float _postClawsReappearDelay = 1f;
    [SerializeField]
    private float _clawSequenceDuration = 4;
    [SerializeField]
    private float _clawHorizontalSweepDuration = 4f;
    [SerializeField]
    private ProjectileSpawner[] _fallingRockSpawners;
    [SerializeField]
    private float _firstReappearShakeAmount = 1;
    [SerializeField]
    private float _secondReappearShakeAmount = 2;
    [SerializeField]
    private float _fallingRocksDuration = 8;
    [SerializeField]
    private float _fallingRocksTelegraphDuration = 2;
    [SerializeField]
    private Transform[] _fallingRockLocations;
    [SerializeField]
    private WolfmolebossClawsController _clawsController;
    [SerializeField]
    private Cutscene_starter _defeatedCutscene;

    private BossStateHandler _stateHandler;
    private NPCWolfMoleBossBrain _npcBrain;
    /// <summary>
    /// Sorted by descending height in Awake. findPlatformForActor depends on this order to return
    /// the highest platform below a point.
    /// </summary>
    private List<PlatformRange> _topToBottomPlatforms;
    private Timer _inGroundTimer;
    /// <summary>
    /// Stored by OnPostDig so that startReappearSequence, which runs later from the timer, knows
    /// how to pick the spot.
    /// </summary>
    private NPCWolfMoleBossBrain.PostDiveType _postDiveType;
    /// <summary>
    /// Written by startReappearSequence and read by OnExitGroundComplete, so the reappear sequence
    /// must run before that call.
    /// </summary>
    private Vector2 _appearLocation;

    private Timer _fallingRocksTelegraphTimer;
    private SimpleParticleEmitter[] _rocksTelegraphEmitters;
    /// <summary>
    /// Excluded from the next OnKnockDownRocks pick, so the same location is not chosen twice in a
    /// row.
    /// </summary>
    private Transform _prevRockSpawnPos;
    /// <summary>
    /// Index of the spawner used last. It starts at 0 and is incremented before use, so with 3
    /// spawners the calls use 1, 2, 0, 1 and so on.
    /// </summary>
    private int _prevRockSpawner;

    [System.Serializable]
    public class WolfmoleBossPhase
    {
        public int PercentHealthThreshold = 100;
        public int WolfmoleBossActionState = 1;
        public bool MinionSpawnersActive;
        public bool AutoSpawnWhenPlayerIsClose;
        public float RealMinionSpawnChance;
        public Vector2 MinionSpawnIntervalRange;
    }

    private void Awake()
    {
        _stateHandler = GetComponent<BossStateHandler>();
        _npcBrain = _stateHandler.HealthNpcid.GetComponent<NPCWolfMoleBossBrain>();

        // The 1 is a placeholder. OnPostDig always resets the duration before starting the timer.
        _inGroundTimer = new Timer(1f, false, false, exitGround);

        _fallingRocksTelegraphTimer = new Timer(_fallingRocksTelegraphDuration, false, false, startRocks);
        // Parallel to _fallingRockSpawners, so the same index addresses a spawner and its
        // telegraph emitter.
        _rocksTelegraphEmitters = new SimpleParticleEmitter[_fallingRockSpawners.Length];
        for (int i = 0; i < _fallingRockSpawners.Length; i++)
        {
            _rocksTelegraphEmitters[i] = _fallingRockSpawners[i].GetComponent<SimpleParticleEmitter>();
        }

        _topToBottomPlatforms = new List<PlatformRange>(_platformRanges);
        _topToBottomPlatforms.Sort(delegate (PlatformRange a, PlatformRange b)
        {
            // Returning b minus a sorts the highest platform first. Heights are compared in
            // tenths. For example, y 2.34 gives 23 and y 1.0 gives 10, and 10 - 23 is negative, so
            // the 2.34 platform comes first.
            return Mathf.RoundToInt(b.transform.position.y * 10) - Mathf.RoundToInt(a.transform.position.y * 10);
        });

        for (int i = 0; i < _wolfmoleBossPhases.Length; i++)
        {
            // State i+1 maps to phase i. The threshold is a share of life, so 50 percent of 300 is
            // 150.
            _stateHandler.AddState(i + 1, onEnterPhase, null, Mathf.RoundToInt(_wolfmoleBossPhases[i].PercentHealthThreshold / 100f * _stateHandler.HealthNpcid.life));
        }

        // The brain finds platforms with the same top-to-bottom lookup and uses the same reappear
        // border.
        _npcBrain.GetCurrentPlatformCallback = findPlatformForActor;
        _npcBrain.PlatformBorder = _platformReappearBorder;

        GlobalEvents.Listen("boss_dead", this, onBossDied);
    }

    private void FixedUpdate()
    {
        _inGroundTimer.update();
        _fallingRocksTelegraphTimer.update();
    }

    private void onEnterPhase()
    {
        // Phases past the end of the array are ignored.
        int phase = _stateHandler.CurrentState - 1;

        if (phase < _wolfmoleBossPhases.Length)
        {
            WolfmoleBossPhase currentPhaseData = _wolfmoleBossPhases[phase];

            if (currentPhaseData.MinionSpawnersActive)
            {
                // The spawn chance and interval range apply only while spawners are active. The
                // auto-spawn flag below is set in both branches.
                _minionSpawnController.EnableSpawning(currentPhaseData.RealMinionSpawnChance, currentPhaseData.MinionSpawnIntervalRange);
            }
            else
            {
                _minionSpawnController.DisableSpawning();
            }

            _minionSpawnController.EnableAutoSpawn(currentPhaseData.AutoSpawnWhenPlayerIsClose);

            _npcBrain.EnterActionState(currentPhaseData.WolfmoleBossActionState, false);
        }
    }

    public void OnPreDig()
    {
        // The boss gets a sorting order one below the platform, so it draws behind the platform as
        // it digs in. The effects use the boss's x and the platform's height.
        PlatformRange platform = findPlatformForActor(_npcBrain.PlatformCheckPosition.position);
        Vector2 diggingPos = new Vector2(_npcBrain.PlatformCheckPosition.position.x, platform.transform.position.y);

        _npcBrain.SetSortingOrder(platform.PlatformSortingLayer, platform.PlatformSortingOrder - 1);
        _digEffects.transform.SetPosition2D(diggingPos);
        _digEffects.StartManually();
    }

    public void OnPostDig(NPCWolfMoleBossBrain.PostDiveType postDiveType)
    {
        // The boss is deactivated while underground. _inGroundTimer lives on this object, so it
        // keeps running.
        _npcBrain.gameObject.SetActive(false);
        _postDiveType = postDiveType;

        switch (postDiveType)
        {
            // The reappear types wait only _reappearDelay. The claw types wait for the claws plus
            // _postClawsReappearDelay, for example 4 + 1 = 5, so the boss surfaces after the claws
            // end. A value matched by no case keeps the timer's previous duration.
            case NPCWolfMoleBossBrain.PostDiveType.ReappearInPlace: case NPCWolfMoleBossBrain.PostDiveType.ReappearUnderPlayer: case NPCWolfMoleBossBrain.PostDiveType.ReappearFarFromPlayer:
                _inGroundTimer.reset(_reappearDelay);
                break;
            case NPCWolfMoleBossBrain.PostDiveType.ClawSequence:
                _inGroundTimer.reset(_clawSequenceDuration + _postClawsReappearDelay);
                _clawsController.RunClawSequence(_clawSequenceDuration, NPCWolfMoleBossBrain.ClawsType.TargetPlayer);
                break;
            case NPCWolfMoleBossBrain.PostDiveType.ClawHorizontalSweep:
                _inGroundTimer.reset(_clawHorizontalSweepDuration + _postClawsReappearDelay);
                _clawsController.RunClawSequence(_clawHorizontalSweepDuration, NPCWolfMoleBossBrain.ClawsType.HorizontalSweep);
                break;
        }

        _inGroundTimer.start();
    }

    private void exitGround()
    {
        startReappearSequence();
    }

    private void startReappearSequence()
    {
        Vector2 playerPos;

        // The in-place case and any unlisted type share this branch. It takes the platform under
        // the player and picks a random x within the platform's bounds shrunk by the border. A
        // platform with UseSpecificSpawnPoint uses its own position instead.
        switch (_postDiveType)
        {
            case NPCWolfMoleBossBrain.PostDiveType.ReappearInPlace:
            default:
                PlatformRange diveBelowPlatform = findPlatformForActor(PlayerReference.Transform.position);

                if (diveBelowPlatform.UseSpecificSpawnPoint)
                {
                    _appearLocation = diveBelowPlatform.transform.position;
                }
                else
                {
                    _appearLocation = new Vector2(UnityEngine.Random.Range(diveBelowPlatform.MinInBounds(_platformReappearBorder), diveBelowPlatform.MaxInBounds(_platformReappearBorder)), diveBelowPlatform.transform.position.y);
                }

                _npcBrain.SetSortingOrder(diveBelowPlatform.PlatformSortingLayer, diveBelowPlatform.PlatformSortingOrder - 1);
                break;
            // Same platform choice as above, but the x comes from the player's x passed through
            // GetPositionInBounds with the border.
            case NPCWolfMoleBossBrain.PostDiveType.ReappearUnderPlayer:
                PlatformRange possiblyFarPlatform = findPlatformForActor(PlayerReference.Transform.position);

                if (possiblyFarPlatform.UseSpecificSpawnPoint)
                {
                    _appearLocation = possiblyFarPlatform.transform.position;
                }
                else
                {
                    _appearLocation = new Vector2(possiblyFarPlatform.GetPositionInBounds(PlayerReference.Transform.position.x, _platformReappearBorder), possiblyFarPlatform.transform.position.y);
                }

                _npcBrain.SetSortingOrder(possiblyFarPlatform.PlatformSortingLayer, possiblyFarPlatform.PlatformSortingOrder - 1);
                break;
            case NPCWolfMoleBossBrain.PostDiveType.ReappearFarFromPlayer:
                // Mirrors the player through the origin, then replaces x with 8 to 12 units on the
                // mirrored side. For example, a player at (5, 3) becomes (-5, -3), then x becomes
                // about -10. The y used for the platform lookup is the mirrored -3. Mathf.Sign(0)
                // is 1, so a player at x 0 sends the boss to the positive side.
                playerPos = -PlayerReference.Transform.position;
                playerPos.x = Mathf.Sign(playerPos.x) * UnityEngine.Random.Range(8f, 12f);
                PlatformRange onTheOppositeSide = findPlatformForActor(playerPos);

                if (onTheOppositeSide.UseSpecificSpawnPoint)
                {
                    _appearLocation = onTheOppositeSide.transform.position;
                }
                else
                {
                    _appearLocation = new Vector2(onTheOppositeSide.GetPositionInBounds(playerPos.x, _platformReappearBorder), onTheOppositeSide.transform.position.y);
                }

                _npcBrain.SetSortingOrder(onTheOppositeSide.PlatformSortingLayer, onTheOppositeSide.PlatformSortingOrder - 1);
                break;
        }

        // This first, smaller shake goes with the hole and effects. OnExitGroundComplete adds the
        // second shake when the boss actually appears.
        CameraShakeHelpers.ShakeWithImpact(Camera.main, _firstReappearShakeAmount);
        _reappearHoleObject.gameObject.SetActive(true);
        _reappearHoleObject.transform.SetPosition2D(_appearLocation);
        _reappearEffects.transform.SetPosition2D(_appearLocation);
        _reappearEffects.StartManually();
    }

    public void OnExitGroundComplete()
    {
        CameraShakeHelpers.ShakeWithImpact(Camera.main, _secondReappearShakeAmount);
        _npcBrain.Reappear(_appearLocation);
    }

    /// <summary>
    /// Finds the rock location farthest in x from the boss, skipping the previous pick. For
    /// example, with the boss at x 0, locations at -6, 2 and 9, and 9 used last, it picks -6. If no
    /// location is farther than 0, x stays 0 and null is stored as the previous pick.
    /// </summary>
    public void OnKnockDownRocks()
    {
        float highestDifferenceFromBoss = 0;
        float x = 0;
        Transform closestSpawnPos = null;
        for (int i = 0; i < _fallingRockLocations.Length; i++)
        {
            if (_fallingRockLocations[i] == _prevRockSpawnPos)
            {
                continue;
            }

            float headX = _fallingRockLocations[i].position.x;
            float differenceFromBoss = Mathf.Abs(headX - _npcBrain.transform.position.x);

            if (differenceFromBoss > highestDifferenceFromBoss)
            {
                closestSpawnPos = _fallingRockLocations[i];
                highestDifferenceFromBoss = differenceFromBoss;
                x = headX;
            }
        }

        _prevRockSpawnPos = closestSpawnPos;

        // A telegraph still running is completed while _prevRockSpawner still points at the
        // spawner it was started for.
        if (_fallingRocksTelegraphTimer.IsRunning)
        {
            _fallingRocksTelegraphTimer.complete();
        }

        _prevRockSpawner++;
        if (_prevRockSpawner >= _fallingRockSpawners.Length)
        {
            _prevRockSpawner = 0;
        }

        // The next spawner is moved to the chosen x and its emitter turned on. The emitter is not
        // disabled anywhere in this class.
        _fallingRockSpawners[_prevRockSpawner].transform.SetX(x);
        _rocksTelegraphEmitters[_prevRockSpawner].enabled = true;
        _fallingRocksTelegraphTimer.resetAndStart();
    }

    private void startRocks()
    {
        // Uses the index current when the telegraph ends, which OnKnockDownRocks set.
        _fallingRockSpawners[_prevRockSpawner].StartSpawning(_fallingRocksDuration);
    }

    /// <summary>
    /// Walks platforms top to bottom and stops at the first one lower than the point whose x range
    /// contains it. For example, with platforms at y 8, 4 and 0 and a point at y 5 inside the
    /// middle one, it returns the y 4 platform. If none matches, the lowest platform is returned,
    /// and an empty list returns null.
    /// </summary>
    private PlatformRange findPlatformForActor(Vector2 actorPos)
    {
        PlatformRange wantedPlatform = null;

        for (int i = 0; i < _topToBottomPlatforms.Count; i++)
        {
            wantedPlatform = _topToBottomPlatforms[i];

            if (actorPos.y > wantedPlatform.transform.position.y && wantedPlatform.Contains(actorPos.x))
            {
                break;
            }
        }

        return wantedPlatform;
    }

    private void onBossDied(EventNotifier.Event e)
    {
        GlobalEvents.SendEvent(new flashEvent(), false);

        _minionSpawnController.OnBossDeath();

        for (int i = 0; i < _fallingRockSpawners.Length; i++)
        {
            _fallingRockSpawners[i].StopSpawning(true);
        }

        // Deactivating this object stops FixedUpdate, so the in-ground and telegraph timers no
        // longer fire.
        gameObject.SetActive(false);

        _defeatedCutscene.StartManually();
    }
}
