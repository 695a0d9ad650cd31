/*
 * Schedules minion spawns over the arena's spawn points and caps how many real minions are alive.
 * A timer started by EnableSpawning calls onSpawn at random intervals to fire one free point.
 * OnSummonMinions fires every free roar point in a staggered burst while steering the elite ratio.
 * Points report created minions through onMinionAdded and "monsterkill" events remove them, so the
 * two alive lists are the live count that getRealMinionChance checks. OnBossDeath stops the timer,
 * destroys tracked minions and deactivates every point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls all minion spawning through the half battle for the second wolfmole boss.
/// </summary>
public class WolfmoleBossMinionSpawnController : MonoBehaviour, IPausable
{
    [SerializeField]
    private WolfmoleMinionSpawnPoint[] _spawnPoints = null;
    [SerializeField]
    private WolfmoleMinionSpawnPoint[] _roarMinionSpawns = null;
    [SerializeField]
    private WolfmoleMinionSpawnPoint[] _roarTrapSpawns = null;
    /// <summary>
    /// Probability from 0 to 1 of demoting the previous point when the shuffle puts it first.
    /// </summary>
    [SerializeField]
    private float _avoidPreviousPointChance = 0.3f;
    /// <summary>
    /// Cap on tracked normals and elites combined; at or above it, the timer spawns traps and roar
    /// points are skipped.
    /// </summary>
    [SerializeField]
    private int _maxRealMinionsToSpawn = 8;
    [SerializeField]
    private IntegerVector _numToSpawnOnRoarRange = IntegerVector.Zero;
    [SerializeField]
    private Vector2 _timeBetweenRoarSpawnsRange = Vector2.zero;
    /// <summary>
    /// Target ratio of elites to normal minions, not of elites to the total.
    /// </summary>
    [SerializeField]
    private float _targetPercentElite = 0.25f;

    private Timer _spawnTimer;
    private float _realMinionChance;
    private Vector2 _intervalRange = Vector2.zero;
    private List<WolfmoleMinionSpawnPoint> _shuffledSpawnPoints;
    private List<WolfmoleMinionSpawnPoint> _shuffledRoarOnlyPoints;
    private WolfmoleMinionSpawnPoint _prevSpawnPoint;
    private List<GameObject> _aliveMinions;
    private List<GameObject> _aliveElites;


    private void Awake()
    {
        // Copies, so shuffling reorders only these lists and not the serialized arrays.
        _shuffledSpawnPoints = new List<WolfmoleMinionSpawnPoint>(_spawnPoints);
        _shuffledRoarOnlyPoints = new List<WolfmoleMinionSpawnPoint>(_roarMinionSpawns);

        GlobalEvents.Listen("monsterkill", this, this.onMinionRemoved);
        _aliveMinions = new List<GameObject>(_maxRealMinionsToSpawn);
        _aliveElites = new List<GameObject>(_maxRealMinionsToSpawn);

        // All three point groups report to onMinionAdded, so every created minion is tracked
        // whichever path spawned it.
        for (int i = 0; i < _spawnPoints.Length; i++)
        {
            _spawnPoints[i].AddedMinionCallback = this.onMinionAdded;
        }
        for (int i = 0; i < _roarMinionSpawns.Length; i++)
        {
            _roarMinionSpawns[i].AddedMinionCallback = this.onMinionAdded;
        }
        for (int i = 0; i < _roarTrapSpawns.Length; i++)
        {
            _roarTrapSpawns[i].AddedMinionCallback = this.onMinionAdded;
        }
    }


    /// <summary>
    /// Enables the spawning system.
    /// </summary>
    /// <param name="realMinionChance">Chance for a spawn point to spawn a real minion instead of a trap.</param>
    /// <param name="intervalRange">Time interval between spawning events.</param>
    public void EnableSpawning(float realMinionChance, Vector2 intervalRange)
    {
        // The timer is created once; later calls replace the chance and interval and restart it.
        if (_spawnTimer == null)
        {
            _spawnTimer = new Timer(1, true, false, this.onSpawn);
        }

        _realMinionChance = realMinionChance;
        _intervalRange = intervalRange;
        this.startTimer();
    }

    /// <summary>
    /// Disables the spawning system (doesn't actually remove existing minions).
    /// </summary>
    public void DisableSpawning()
    {
        if (_spawnTimer != null)
        {
            // Only pauses; the next EnableSpawning restarts with a fresh random interval.
            _spawnTimer.Paused = true;
        }
    }

    /// <summary>
    /// Enables/disables triggering on spawn points.
    /// </summary>
    /// <param name="enable">Whether to enable or disable auto triggering.</param>
    public void EnableAutoSpawn(bool enable)
    {
        for (int i = 0; i < _spawnPoints.Length; i++)
        {
            _spawnPoints[i].CanAutoSpawn = enable;
        }
    }


    public void OnSummonMinions(Transform summoner)
    {
        // Free trap points spawn with chance 0, which never yields a real minion.
        for (int i = 0; i < _roarTrapSpawns.Length; i++)
        {
            if (_roarTrapSpawns[i].CanSpawn())
            {
                _roarTrapSpawns[i].Spawn(0, false, 0);
            }
        }

        _shuffledRoarOnlyPoints.Shuffle();

        int totalToSpawn = 0;
        int numElite = 0;
        // The first delay is random and each actual spawn adds another random gap. With a range of
        // (0.2, 0.5) this gives delays such as 0.3, 0.7 and 1.1 s.
        float timeElapsed = UnityEngine.Random.Range(_timeBetweenRoarSpawnsRange.x, _timeBetweenRoarSpawnsRange.y);
        for (int i = 0; i < _shuffledRoarOnlyPoints.Count; i++)
        {
            if (_shuffledRoarOnlyPoints[i].CanSpawn())
            {
                // Counters track this burst's planned spawns so the elite ratio includes minions
                // not yet created; they grow even for points later skipped by the cap.
                bool makeElite = this.shouldBeElite(totalToSpawn, numElite);
                if (makeElite)
                {
                    numElite++;
                }
                else
                {
                    totalToSpawn++;
                }

                // Returns 1 below the cap and 0 at or above it; the 0.1 test skips the point
                // rather than spawning a trap.
                float minionChance = this.getRealMinionChance(1);
                if (minionChance > 0.1f)
                {
                    _shuffledRoarOnlyPoints[i].Spawn(minionChance, makeElite, timeElapsed);
                    timeElapsed += UnityEngine.Random.Range(_timeBetweenRoarSpawnsRange.x, _timeBetweenRoarSpawnsRange.y);
                }
            }
        }
    }

    private void FixedUpdate()
    {
        if (_spawnTimer != null)
        {
            _spawnTimer.update();
        }
    }


    public void OnBossDeath()
    {
        this.DisableSpawning();
        for (int i = 0; i < _aliveMinions.Count; i++)
        {
            if (_aliveMinions[i] != null)
            {
                Destroy(_aliveMinions[i]);
            }
        }
        for (int i = 0; i < _aliveElites.Count; i++)
        {
            if (_aliveElites[i] != null)
            {
                Destroy(_aliveElites[i]);
            }
        }

        for (int i = 0; i < _spawnPoints.Length; i++)
        {
            _spawnPoints[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _roarMinionSpawns.Length; i++)
        {
            _roarMinionSpawns[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _roarTrapSpawns.Length; i++)
        {
            _roarTrapSpawns[i].gameObject.SetActive(false);
        }
    }


    private void onSpawn()
    {
        // The previous point is demoted only when the shuffle puts it first, and then only with
        // chance _avoidPreviousPointChance.
        _shuffledSpawnPoints.Shuffle();
        if (_prevSpawnPoint != null)
        {
            if (_shuffledSpawnPoints[0] == _prevSpawnPoint)
            {
                if (UnityEngine.Random.value < _avoidPreviousPointChance)
                {
                    _shuffledSpawnPoints.SwapToBack(0);
                }
            }
        }

        // At most one point spawns per tick, the first free one; with none free nothing spawns.
        for (int i = 0; i < _shuffledSpawnPoints.Count; i++)
        {
            if (_shuffledSpawnPoints[i].CanSpawn())
            {
                _prevSpawnPoint = _shuffledSpawnPoints[i];
                _shuffledSpawnPoints[i].Spawn(this.getRealMinionChance(_realMinionChance), false, 0);
                break;
            }
        }

        // Rescheduled whether or not a spawn happened, so the timer keeps cycling.
        this.startTimer();
    }

    private void startTimer()
    {
        _spawnTimer.reset(UnityEngine.Random.Range(_intervalRange.x, _intervalRange.y));
        _spawnTimer.start();
    }

    private void onMinionAdded(GameObject minion, bool elite)
    {
        if (elite)
        {
            _aliveElites.Add(minion);
        }
        else
        {
            _aliveMinions.Add(minion);
        }
    }

    private void onMinionRemoved(EventNotifier.Event e)
    {
        // The minion is removed from both lists because it could be in either; Remove does nothing
        // when it is absent.
        GameObject minion = ((monsterkill)e).monsterid;
        _aliveMinions.Remove(minion);
        _aliveElites.Remove(minion);
    }


    private float getRealMinionChance(float targetChance)
    {
        int numAliveMinions = _aliveMinions.Count + _aliveElites.Count;
        if (numAliveMinions >= _maxRealMinionsToSpawn)
        {
            return 0;
        }
        else
        {
            return targetChance;
        }
    }

    /// <summary>
    /// True only while elites divided by normals (alive plus pending) is below target, and then
    /// three times in four. With a target of 0.25, 4 normals and 0 elites give 0, so an elite is
    /// likely; 4 normals and 1 elite give exactly 0.25, so the result is false. With zero normals
    /// the result is always false.
    /// </summary>
    private bool shouldBeElite(int minionAddition, int eliteAddition)
    {
        int normalMinions = _aliveMinions.Count + minionAddition;
        int eliteMinions = _aliveElites.Count + eliteAddition;
        if (normalMinions == 0)
        {
            return false;
        }

        float eliteRatio = (float)eliteMinions / normalMinions;
        return eliteRatio < _targetPercentElite
            && UnityEngine.Random.value < 0.75f; //we don't always trigger elite replacements
    }
}
