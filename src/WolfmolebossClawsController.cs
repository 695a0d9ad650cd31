/*
 * Spawns claw prefabs during timed sequences. RunClawSequence points the shared _intervalTimer at
 * one spawn routine. One routine spawns claws at the player's position at random intervals. The
 * other sweeps across _horizontalSweepSpawns in a random direction. _durationTimer pauses both
 * timers when the duration ends. StartRepeatingSequences lazily creates _nextSequenceTimer, which
 * starts sequences again and again with random gaps and a random type. All timers advance in
 * FixedUpdate. _flip alternates the sprite flip across every claw spawned, of either type.
 */
using UnityEngine;

public class WolfmolebossClawsController : MonoBehaviour, IPausable
{
    [SerializeField]
    private GameObject _clawPrefab;

    public bool OverrideHorizontalClawPrefab;
    [NaughtyAttributes.ShowIf("OverrideHorizontalClawPrefab")]
    public GameObject HorizontalClawPrefab;

    [SerializeField]
    private Transform[] _horizontalSweepSpawns;
    [SerializeField]
    private float _horizontalSweepClawInterval = 0.2f;
    [SerializeField]
    private Vector2 _spawnIntervalRange;
    [SerializeField]
    private float _normalClawSequenceAnimSpeed = 1;
    [SerializeField]
    private float _horizontalClawSeepAnimSpeed = 1.5f;
    [SerializeField]
    private float[] _possibleRotations;
    [SerializeField]
    private Vector2 TimeRangeBetweenRepeatedSequences;
    public bool IsRunning => _durationTimer.IsRunning;

    /// <summary>
    /// Calls StopClawSequence when a sequence's duration ends.
    /// </summary>
    private Timer _durationTimer;
    private Timer _intervalTimer;
    private Timer _nextSequenceTimer;
    private bool _flip;

    private int _horizontalSweepIndex;
    private float _repeatHorizontalChance;
    private float _repeatingSequencesDurations;

    private int _horizontalSweepDir;

    private void Awake()
    {
        _durationTimer = new Timer(1, false, false, StopClawSequence);
        // Starts with the minimum interval. RunClawSequence replaces both the callback and the
        // duration before each use.
        _intervalTimer = new Timer(_spawnIntervalRange.x, true, false, onSpawnTargetPlayer);
    }

    public void RunClawSequence(float duration, NPCWolfMoleBossBrain.ClawsType clawsType)
    {
        switch (clawsType)
        {
            case NPCWolfMoleBossBrain.ClawsType.TargetPlayer:
                _intervalTimer.Callback = onSpawnTargetPlayer;
                // The first claw waits a random time between the range's x and y.
                _intervalTimer.reset(UnityEngine.Random.Range(_spawnIntervalRange.x, _spawnIntervalRange.y));
                break;
            case NPCWolfMoleBossBrain.ClawsType.HorizontalSweep:
                _intervalTimer.Callback = onSpawnHorizontalSweep;
                _intervalTimer.reset(_horizontalSweepClawInterval);
                // Picks the sweep direction by coin flip and starts at the matching end. With 5
                // spawns and direction -1, claws appear at indices 4, 3, 2, 1, 0.
                _horizontalSweepDir = UnityEngine.Random.value < 0.5f ? -1 : 1;
                _horizontalSweepIndex = _horizontalSweepDir == 1 ? 0 : _horizontalSweepSpawns.Length - 1;
                break;
        }
        
        _intervalTimer.start();
        _durationTimer.reset(duration);
        _durationTimer.start();  
    }

    [NaughtyAttributes.Button("Test Target Player Sequence")]
    private void TestTargetPlayerSequence()
    {
        if (Application.isPlaying)
        {
            RunClawSequence(10, NPCWolfMoleBossBrain.ClawsType.TargetPlayer);
        }
    }

    [NaughtyAttributes.Button("Test Horizontal Sequence")]
    private void TestHorizontalSequence()
    {
        if (Application.isPlaying)
        {
            RunClawSequence(10, NPCWolfMoleBossBrain.ClawsType.HorizontalSweep);
        }
    }

    /// <summary>
    /// Pauses both timers without resetting them. RunClawSequence resets them for the next run.
    /// </summary>
    public void StopClawSequence()
    {
        _intervalTimer.Paused = true;
        _durationTimer.Paused = true;
    }

    /// <summary>
    /// Stops the current sequence and pauses the repeat timer if it has been created.
    /// </summary>
    public void StopRepeatingClawSequence()
    {
        StopClawSequence();

        if (_nextSequenceTimer != null)
        {
            _nextSequenceTimer.Paused = true;
        }
    }

    public void StartRepeatingSequences(float horizontalChance, float sequenceDuration)
    {
        _repeatHorizontalChance = horizontalChance;
        _repeatingSequencesDurations = sequenceDuration;

        if (_nextSequenceTimer == null)
        {
            // Created only on first use, which is why FixedUpdate and StopRepeatingClawSequence
            // check for null.
            _nextSequenceTimer = new Timer(UnityEngine.Random.Range(TimeRangeBetweenRepeatedSequences.x, TimeRangeBetweenRepeatedSequences.y), true, false, onNextSequence);
        }
        else
        {
            _nextSequenceTimer.reset(UnityEngine.Random.Range(TimeRangeBetweenRepeatedSequences.x, TimeRangeBetweenRepeatedSequences.y));
        }

        _nextSequenceTimer.start();
    }

    private void FixedUpdate()
    {
        _durationTimer.update();
        _intervalTimer.update();

        if (_nextSequenceTimer != null)
        {
            _nextSequenceTimer.update();
        }
    }

    private void onNextSequence()
    {
        // The roll is below _repeatHorizontalChance for a sweep, otherwise the claws target the
        // player. A chance of 0.3 gives a sweep about 30 percent of the time.
        RunClawSequence(_repeatingSequencesDurations, UnityEngine.Random.value < _repeatHorizontalChance ? NPCWolfMoleBossBrain.ClawsType.HorizontalSweep : NPCWolfMoleBossBrain.ClawsType.TargetPlayer);
        // The next delay adds the sequence's own length to a random gap, so the gap counts from
        // the end of the sequence. For example, 4 + 2 = 6.
        _nextSequenceTimer.reset(_repeatingSequencesDurations + UnityEngine.Random.Range(TimeRangeBetweenRepeatedSequences.x, TimeRangeBetweenRepeatedSequences.y));
    }

    private void onSpawnTargetPlayer()
    {
        // Re-arms itself with a new random interval before spawning, so claws keep coming until
        // the duration timer pauses it.
        _intervalTimer.reset(UnityEngine.Random.Range(_spawnIntervalRange.x, _spawnIntervalRange.y));
        _intervalTimer.start();

        GameObject newClaw = Instantiate(_clawPrefab);
        newClaw.transform.SetPosition2D((Vector2)PlayerReference.Transform.position);
        newClaw.GetComponentInChildren<SpriteRenderer>().flipX = _flip;
        newClaw.GetComponentInChildren<WolfmolebossClaw>().SetSpeed(_normalClawSequenceAnimSpeed);
        // Rotation is picked from _possibleRotations, which must hold at least one entry.
        newClaw.transform.localEulerAngles = new Vector3(0, 0, _possibleRotations[UnityEngine.Random.Range(0, _possibleRotations.Length)]);

        _flip = !_flip;
    }

    private void onSpawnHorizontalSweep()
    {
        // Uses HorizontalClawPrefab only when the override flag is set. Otherwise the normal claw
        // prefab is used.
        GameObject newClaw = Instantiate(OverrideHorizontalClawPrefab ? HorizontalClawPrefab : _clawPrefab);
        Transform spawnLocation = _horizontalSweepSpawns[_horizontalSweepIndex];
        newClaw.transform.SetPosition2D((Vector2)spawnLocation.position);
        newClaw.GetComponentInChildren<SpriteRenderer>().flipX = _flip;
        newClaw.GetComponentInChildren<WolfmolebossClaw>().SetSpeed(_horizontalClawSeepAnimSpeed);
        newClaw.transform.localEulerAngles = Vector3.zero;

        _flip = !_flip;

        // Advances one spawn in the sweep direction. Passing either end stops the whole sequence
        // at once, even if its duration has not run out. Otherwise the timer is re-armed with the
        // fixed sweep interval.
        _horizontalSweepIndex += _horizontalSweepDir;

        if ((_horizontalSweepDir == 1 ? _horizontalSweepIndex >= _horizontalSweepSpawns.Length : _horizontalSweepIndex < 0))
        {
            StopClawSequence();
            return;
        }

        _intervalTimer.reset(_horizontalSweepClawInterval);
        _intervalTimer.start();
    }
}
