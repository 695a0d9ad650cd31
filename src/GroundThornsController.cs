using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grows thorns out of the ground in repeating sequences: for TotalSpawnSequenceDuration seconds a
/// thorn appears every SpawnInterval at a random spawn point, then SequenceDelay seconds pass before
/// the next sequence. A longer sequence therefore means more thorns.
/// </summary>
public class GroundThornsController : MonoBehaviour, IPausable
{
    public GameObject ThornPrefab;
    public Transform[] SpawnPoints;
    public float SpawnInterval = 0.5f;
    public float SequenceDelay = 2f;
    public float TotalSpawnSequenceDuration = 4f;

    private readonly List<GameObject> _thorns = new List<GameObject>();
    private bool _running;
    private float _t, _untilNext;

    /// <summary>
    /// Starts, or continues a paused sequence where it stopped.
    /// </summary>
    public void Run()
    {
        _running = true;
    }

    public void Pause()
    {
        _running = false;
    }

    public void RemoveAllThorns()
    {
        foreach (var thorn in _thorns)
            if (thorn != null && thorn.activeInHierarchy)
                thorn.PooledRelease();
        _thorns.Clear();
    }

    private void Update()
    {
        if (!_running || SpawnPoints.Length == 0)
            return;

        _t += Time.deltaTime;
        if (_t < TotalSpawnSequenceDuration)
        {
            _untilNext -= Time.deltaTime;
            if (_untilNext <= 0f)
            {
                _untilNext = SpawnInterval;
                _thorns.RemoveAll(t => t == null || !t.activeInHierarchy);
                _thorns.Add(ThornPrefab.PooledRetain(SpawnPoints[Random.Range(0, SpawnPoints.Length)].position));
            }
        }
        else if (_t >= TotalSpawnSequenceDuration + SequenceDelay)
        {
            _t = 0f;
            _untilNext = 0f;
        }
    }
}
