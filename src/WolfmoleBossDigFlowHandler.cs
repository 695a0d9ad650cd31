/*
 * Runs the boss's underground cycle in the 2D phase: the dig telegraph, the hidden wait, the
 * choice of where the boss resurfaces, and the falling-rock attack. OnPreDig places the dig
 * effects. OnPostDig hides the boss and arms _inGroundTimer, or waits for a focus toggle instead.
 * exitGround and startReappearSequence then pick _appearLocation and play the reappear effects,
 * and OnExitGroundComplete passes that stored location to the brain's Reappear, so it must come
 * after the reappear sequence. FixedUpdate drives both timers, and a "boss_dead" event pauses them
 * and stops rock spawning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coordinates everything that happens when the wolfmole boss digs underground in the second (2D) phase. 
/// </summary>
public class WolfmoleBossDigFlowHandler : MonoBehaviour, IPausable
{
    [SerializeField]
    private NPCWolfMoleBossBrain _npcBrain = null;
    [SerializeField]
    private PlatformRange[] _platformRanges = null;
    [SerializeField]
    private Cutscene_starter _digEffects = null;
    [SerializeField]
    private Cutscene_starter _reappearEffects = null;
    [SerializeField]
    private float _platformReappearBorder = 2;
    [SerializeField]
    private float _reappearDelay = 0.5f;
    [SerializeField]
    private float _postClawsReappearDelay = 1;
    [SerializeField]
    private float _clawSequenceDuration = 4;
    [SerializeField]
    private float _clawHorizontalSweepDuration = 4;
    [SerializeField]
    private float _firstReappearShakeAmount = 1f;
    [SerializeField]
    private float _secondReappearShakeAmount = 2;
    /// <summary>
    /// Minimum and maximum magnitude of the x coordinate used for far-from-player reappears;
    /// RandomValue draws from it.
    /// </summary>
    [SerializeField]
    private Vector2 _reappearFarFromPlayerRange = Vector2.zero;
    [SerializeField]
    private GameObject _reappearHoleObject = null;
    /// <summary>
    /// Used round-robin; each spawner's SimpleParticleEmitter is fetched in Awake and serves as its
    /// telegraph.
    /// </summary>
    [SerializeField]
    private ProjectileSpawner[] _fallingRockSpawners = null;
    /// <summary>
    /// Candidate rock x positions; each drop uses the one farthest from the boss, excluding the
    /// previous drop's.
    /// </summary>
    [SerializeField]
    private Transform[] _fallingRockLocations = null;
    [SerializeField]
    private float _fallingRocksDuration = 8;
    [SerializeField]
    private float _fallingRocksTelegraphDuration = 2;
    [SerializeField]
    private WolfmolebossClawsController _clawsController = null;

    /// <summary>
    /// Platforms that shake right before the boss reappears.
    /// </summary>
    public ShakeyPlatformVisualizer[] ShakeyPlatforms;

    private List<PlatformRange> _topToBottomPlatforms = null;
    private Timer _inGroundTimer = null;
    /// <summary>
    /// True only while a ToggleBossFocus dive waits for OnFocusToggled; exitGround and
    /// OnExitGroundComplete clear it.
    /// </summary>
    private bool _inGroundWaitingForToggle = false;
    /// <summary>
    /// Set in OnPostDig and read later by exitGround and startReappearSequence, so one value
    /// selects both the underground delay and the reappear spot.
    /// </summary>
    private NPCWolfMoleBossBrain.PostDiveType _postDiveType;
    /// <summary>
    /// Written by startReappearSequence and consumed by OnExitGroundComplete.
    /// </summary>
    private Vector2 _appearLocation;
    private Timer _fallingRocksTelegraphTimer;
    private SimpleParticleEmitter[] _rocksTelegraphEmitters;
    /// <summary>
    /// Excluded from the next rock location choice; null lets any location be picked.
    /// </summary>
    private Transform _prevRockSpawnPos;
    /// <summary>
    /// Index of the last spawner used; startRocks reads it, so it must not change between the
    /// telegraph starting and the rocks starting.
    /// </summary>
    private int _prevRockSpawner;


    private void Awake()
    {
        // The 1 s duration is a placeholder: OnPostDig resets the timer in every branch before it
        // runs.
        _inGroundTimer = new Timer(1f, false, false, this.exitGround);
        // When the telegraph elapses, startRocks starts rocks on the spawner that was telegraphed.
        _fallingRocksTelegraphTimer = new Timer(_fallingRocksTelegraphDuration, false, false, this.startRocks);
        // Parallel to _fallingRockSpawners: emitter i belongs to spawner i.
        _rocksTelegraphEmitters = new SimpleParticleEmitter[_fallingRockSpawners.Length];
        for (int i = 0; i < _fallingRockSpawners.Length; i++)
        {
            _rocksTelegraphEmitters[i] = _fallingRockSpawners[i].GetComponent<SimpleParticleEmitter>();
        }

        _topToBottomPlatforms = new List<PlatformRange>(_platformRanges);
        // Sorts by height in tenths, highest first. A platform at y 2.0 scores 20 and one at -1.5
        // scores -15, so b - a places the higher one first. Platforms within about 0.05 of each
        // other compare equal.
        _topToBottomPlatforms.Sort(delegate (PlatformRange a, PlatformRange b)
        {
            return Mathf.RoundToInt(b.transform.position.y * 10) - Mathf.RoundToInt(a.transform.position.y * 10);
        });


        // Giving the brain this lookup and border keeps its platform checks consistent with the
        // placement done here.
        _npcBrain.GetCurrentPlatformCallback = this.findPlatformForActor;
        _npcBrain.PlatformBorder = _platformReappearBorder;

        GlobalEvents.Listen("boss_dead", this, this.onBossDied);
    }


    private void FixedUpdate()
    {
        _inGroundTimer.update();
        _fallingRocksTelegraphTimer.update();
    }


    /// <summary>
    /// Should be called when the boss starts to dig (Telegraph).
    /// </summary>
    public void OnPreDig()
    {
        // The dig effect goes at the boss's x on the platform's y. The boss is sorted one below
        // the platform's order so it renders behind the platform as it sinks.
        PlatformRange platRange = this.findPlatformForActor(_npcBrain.PlatformCheckPosition.position);
        Vector2 digPosition = new Vector2(_npcBrain.PlatformCheckPosition.position.x, platRange.transform.position.y);
        _npcBrain.SetSortingOrder(platRange.PlatformSortingLayer, platRange.PlatformSortingOrder - 1);

        _digEffects.transform.SetPosition2D(digPosition);
        _digEffects.StartManually();
    }


    /// <summary>
    /// Should be called when the boss disappears in the dig.
    /// </summary>
    /// <param name="postDiveType">What the boss should do after digging.</param>
    public void OnPostDig(NPCWolfMoleBossBrain.PostDiveType postDiveType)
    {
        // The boss object is only deactivated, so its transform keeps the dig position that
        // in-place reappears read later.
        _npcBrain.gameObject.SetActive(false);
        _postDiveType = postDiveType;

        bool shouldStartInGroundTimer = true;
        // Underground time per dive type. Plain reappears wait _reappearDelay, doubled for the
        // long-delay variant. Claw dives wait the claw duration plus _postClawsReappearDelay while
        // the claws controller runs; with the defaults that is 4 + 1 = 5 s.
        switch (postDiveType)
        {
            case NPCWolfMoleBossBrain.PostDiveType.ReappearInPlace:
            case NPCWolfMoleBossBrain.PostDiveType.ReappearUnderPlayer:
            case NPCWolfMoleBossBrain.PostDiveType.ReappearFarFromPlayer:
            default:
                _inGroundTimer.reset(_reappearDelay);
                break;
            case NPCWolfMoleBossBrain.PostDiveType.ReappearFarFromPlayerLongDelay:
                _inGroundTimer.reset(_reappearDelay * 2);
                break;
            case NPCWolfMoleBossBrain.PostDiveType.ClawSequence:
            case NPCWolfMoleBossBrain.PostDiveType.ClawSequenceReappearInPlace:
                _inGroundTimer.reset(_clawSequenceDuration + _postClawsReappearDelay);
                _clawsController.RunClawSequence(_clawSequenceDuration, NPCWolfMoleBossBrain.ClawsType.TargetPlayer);
                break;
            case NPCWolfMoleBossBrain.PostDiveType.ClawHorizontalSweep:
                _inGroundTimer.reset(_clawHorizontalSweepDuration + _postClawsReappearDelay);
                _clawsController.RunClawSequence(_clawHorizontalSweepDuration, NPCWolfMoleBossBrain.ClawsType.HorizontalSweep);
                break;
            // The timer is reset and paused but not started. The boss stays down until
            // OnFocusToggled brings focus back to WolfMole, which calls exitGround directly.
            case NPCWolfMoleBossBrain.PostDiveType.ToggleBossFocus:
                _inGroundTimer.reset();
                _inGroundTimer.Paused = true;
                shouldStartInGroundTimer = false;
                _inGroundWaitingForToggle = true;
                break;
        }
        if (shouldStartInGroundTimer)
        {
            _inGroundTimer.start();
        }
    }

    /// <summary>
    /// Called when a boss phase is toggled. Is used to end a toggle-type underground duration.
    /// </summary>
    public void OnFocusToggled(ChtalWolfBossPhaseHandler.ChtalWolfBossFocus newFocus)
    {
        // A dive ends here only when focus switches back to WolfMole while a toggle dive is
        // pending; other focus values, and toggles at other times, do nothing.
        if (newFocus == ChtalWolfBossPhaseHandler.ChtalWolfBossFocus.WolfMole)
        {
            if (_inGroundWaitingForToggle)
            {
                this.exitGround();
            }
        }
    }

    /// <summary>
    /// Completes the inground timer, bringing the boss back above ground.
    /// </summary>
    public void ForceExitGround()
    {
        _inGroundTimer.complete();
    }


    private void exitGround()
    {
        // Cleared first so that a later focus toggle cannot start a second reappear.
        _inGroundWaitingForToggle = false;
        // Every dive type, including unlisted ones through default, leads to the same reappear
        // sequence.
        switch (_postDiveType)
        {
            case NPCWolfMoleBossBrain.PostDiveType.ReappearInPlace:
            case NPCWolfMoleBossBrain.PostDiveType.ReappearUnderPlayer:
            case NPCWolfMoleBossBrain.PostDiveType.ReappearFarFromPlayer:
            default:
            case NPCWolfMoleBossBrain.PostDiveType.ClawSequence:
            case NPCWolfMoleBossBrain.PostDiveType.ClawHorizontalSweep:
            case NPCWolfMoleBossBrain.PostDiveType.ToggleBossFocus:
            case NPCWolfMoleBossBrain.PostDiveType.ReappearFarFromPlayerLongDelay:
            case NPCWolfMoleBossBrain.PostDiveType.ClawSequenceReappearInPlace:
                this.startReappearSequence();
                break;
        }
    }


    private void startReappearSequence()
    {
        foreach (var platform in this.ShakeyPlatforms)
        {
            if (platform != null)
            {
                platform.StartShake();
            }
        }


        // Picks the reappear platform and x according to the dive type. In every branch a platform
        // with UseSpecificSpawnPoint overrides this with its own position. The boss is sorted one
        // below that platform's order so it emerges from behind it.
        switch (_postDiveType)
        {
            case NPCWolfMoleBossBrain.PostDiveType.ReappearInPlace:
            case NPCWolfMoleBossBrain.PostDiveType.ClawSequenceReappearInPlace:
            default:
                // In-place reappears look up the platform under the boss's last position, which is
                // still where it dug because the object was only deactivated.
                PlatformRange npcPlatform = this.findPlatformForActor(_npcBrain.transform.position);
                if (npcPlatform.UseSpecificSpawnPoint)
                {
                    _appearLocation = npcPlatform.transform.position;
                }
                else
                {
                    _appearLocation = new Vector2(npcPlatform.GetPositionInBounds(_npcBrain.transform.position.x, _platformReappearBorder), npcPlatform.transform.position.y);
                }
                _npcBrain.SetSortingOrder(npcPlatform.PlatformSortingLayer, npcPlatform.PlatformSortingOrder - 1);
                break;
            case NPCWolfMoleBossBrain.PostDiveType.ClawSequence:
            case NPCWolfMoleBossBrain.PostDiveType.ClawHorizontalSweep:
                PlatformRange platformRange = this.findPlatformForActor(PlayerReference.Transform.position);
                if (platformRange.UseSpecificSpawnPoint)
                {
                    _appearLocation = platformRange.transform.position;
                }
                else
                {
                    // Claw dives resurface on the player's platform at a random x between the
                    // inset bounds, so the spot need not be under the player.
                    _appearLocation = new Vector2(UnityEngine.Random.Range(platformRange.MinInBounds(_platformReappearBorder), platformRange.MaxInBounds(_platformReappearBorder)), platformRange.transform.position.y);
                }
                _npcBrain.SetSortingOrder(platformRange.PlatformSortingLayer, platformRange.PlatformSortingOrder - 1);
                break;
            case NPCWolfMoleBossBrain.PostDiveType.ReappearUnderPlayer:
                PlatformRange pPlatform = this.findPlatformForActor(PlayerReference.Transform.position);
                if (pPlatform.UseSpecificSpawnPoint)
                {
                    _appearLocation = pPlatform.transform.position;
                }
                else
                {
                    // The player's x, passed through GetPositionInBounds with the border, sets
                    // where the boss comes up.
                    _appearLocation = new Vector2(pPlatform.GetPositionInBounds(PlayerReference.Transform.position.x, _platformReappearBorder), pPlatform.transform.position.y);
                }
                _npcBrain.SetSortingOrder(pPlatform.PlatformSortingLayer, pPlatform.PlatformSortingOrder - 1);
                break;
            case NPCWolfMoleBossBrain.PostDiveType.ReappearFarFromPlayer:
            case NPCWolfMoleBossBrain.PostDiveType.ToggleBossFocus:
            case NPCWolfMoleBossBrain.PostDiveType.ReappearFarFromPlayerLongDelay:
                // The player's position is negated, then x becomes that negated sign times a
                // random magnitude from _reappearFarFromPlayerRange. For example, a player at x 3
                // with a range of (5, 8) gives a sign of -1 and an x such as -6.5, on the opposite
                // side of the world origin.
                Vector2 upwindOfPlayer = -PlayerReference.Transform.position;
                upwindOfPlayer.x = Mathf.Sign(upwindOfPlayer.x) * _reappearFarFromPlayerRange.RandomValue();
                PlatformRange upwindPlatform = this.findPlatformForActor(upwindOfPlayer);
                if (upwindPlatform.UseSpecificSpawnPoint)
                {
                    _appearLocation = upwindPlatform.transform.position;
                }
                else
                {
                    _appearLocation = new Vector2(upwindPlatform.GetPositionInBounds(upwindOfPlayer.x, _platformReappearBorder), upwindPlatform.transform.position.y);
                }
                _npcBrain.SetSortingOrder(upwindPlatform.PlatformSortingLayer, upwindPlatform.PlatformSortingOrder - 1);
                break;
        }

        // This is the first, smaller shake, when the hole and reappear effects appear;
        // OnExitGroundComplete adds the second shake when the boss actually emerges.
        CameraShakeHelpers.ShakeWithImpact(Camera.main, _firstReappearShakeAmount);
        _reappearHoleObject.gameObject.SetActive(true);
        _reappearHoleObject.transform.SetPosition2D(_appearLocation);
        _reappearEffects.transform.SetPosition2D(_appearLocation);
        _reappearEffects.StartManually();
    }

    /// <summary>
    /// Called partway through the reappear cutscene to actually move the boss and start the final part.
    /// </summary>
    public void OnExitGroundComplete()
    {
        // Cleared here too, so a focus toggle arriving during the reappear cutscene does not call
        // exitGround again.
        _inGroundWaitingForToggle = false;
        CameraShakeHelpers.ShakeWithImpact(Camera.main, _secondReappearShakeAmount);

        // Relies on _appearLocation set by startReappearSequence; calling this first would use
        // whatever location was stored before.
        _npcBrain.Reappear(_appearLocation);
    }


    /// <summary>
    /// Called when the boss wants to knock down some rocks to hit the player.
    /// </summary>
    public void OnKnockDownRocks()
    {
        // Picks the rock location farthest horizontally from the boss, skipping last time's. With
        // the boss at x 0 and locations at -6, 2 and 5, where -6 was used last, it picks 5. If
        // none qualifies (a single, already-used location, or all at the boss's x), chosenPos
        // stays null and spawnerX stays 0.
        float maxEdgeDist = 0;
        float spawnerX = 0;
        Transform chosenPos = null;
        for (int i = 0; i < _fallingRockLocations.Length; i++)
        {
            if (_fallingRockLocations[i] != _prevRockSpawnPos)
            {
                float x = _fallingRockLocations[i].position.x;
                float edgeDist = Mathf.Abs(x - _npcBrain.transform.position.x);
                if (edgeDist > maxEdgeDist)
                {
                    chosenPos = _fallingRockLocations[i];
                    maxEdgeDist = edgeDist;
                    spawnerX = x;
                }
            }
        }
        _prevRockSpawnPos = chosenPos;

        // A telegraph still running is completed while _prevRockSpawner still names its spawner,
        // so its rocks start there before the index advances.
        if (_fallingRocksTelegraphTimer.IsRunning)
        {
            _fallingRocksTelegraphTimer.complete();
        }
        // Round-robin. The index starts at 0, so the first drop uses spawner 1 when there are at
        // least two; with a single spawner it stays 0.
        _prevRockSpawner++;
        if (_prevRockSpawner >= _fallingRockSpawners.Length)
        {
            _prevRockSpawner = 0;
        }
        // The spawner is moved to the chosen x and its emitter turned on as a warning. Restarting
        // the timer schedules startRocks after _fallingRocksTelegraphDuration.
        _fallingRockSpawners[_prevRockSpawner].transform.SetX(spawnerX);
        _rocksTelegraphEmitters[_prevRockSpawner].enabled = true;
        _fallingRocksTelegraphTimer.resetAndStart();
    }

    private void startRocks()
    {
        // Spawns for _fallingRocksDuration from the spawner chosen by the most recent
        // OnKnockDownRocks.
        _fallingRockSpawners[_prevRockSpawner].StartSpawning(_fallingRocksDuration);
    }


    /// <summary>
    /// Finds the platform under the given actor position.
    /// </summary>
    /// <param name="actorPos">World position of the actor.</param>
    /// <returns>The platform underneath the actor.</returns>
    private PlatformRange findPlatformForActor(Vector2 actorPos)
    {
        // Walks top to bottom and returns the first platform lying below the actor whose range
        // contains the actor's x. With platforms at y 4, 0 and -4 and an actor at y 1 inside the
        // middle one's range, y 4 is skipped and y 0 is returned. If nothing matches, the lowest
        // platform is returned; with no platforms, null.
        PlatformRange chosenPlatform = null;
        for (int i = 0; i < _topToBottomPlatforms.Count; i++)
        {
            chosenPlatform = _topToBottomPlatforms[i];
            if (actorPos.y > chosenPlatform.transform.position.y)
            {
                if (chosenPlatform.Contains(actorPos.x))
                {
                    break;
                }
            }
        }

        return chosenPlatform;
    }


    private void onBossDied(EventNotifier.Event e)
    {
        // Pausing both timers keeps a pending reappear or rock start from firing after death;
        // every rock spawner is then stopped.
        _inGroundTimer.Paused = true;
        _fallingRocksTelegraphTimer.Paused = true;
        GlobalEvents.SendEvent(new flashEvent(), false);
        for (int i = 0; i < _fallingRockSpawners.Length; i++)
        {
            _fallingRockSpawners[i].StopSpawning(true);
        }
    }
}
