using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drops copies of Projectile at random x across SpawnWidth around this transform, one every
/// random IntervalRange seconds (SpeedMult times as often), until stopped or until a timed run ends.
/// </summary>
public class ProjectileSpawner : MonoBehaviour, IPausable
{
    public Rigidbody2D Projectile;
    public Vector2 IntervalRange = new Vector2(0.2f, 0.5f);
    public float SpawnWidth = 10f;
    public Vector2 InitialVelocity;
    public float SpeedMult = 1f;

    public bool IsRunning { get; private set; }

    private readonly List<Rigidbody2D> _spawned = new List<Rigidbody2D>();
    private float _untilNext;
    private float _timeLeft;
    private bool _timed;

    public void StartSpawning()
    {
        IsRunning = true;
        _timed = false;
    }

    public void StartSpawning(float duration)
    {
        IsRunning = true;
        _timed = true;
        _timeLeft = duration;
    }

    /// <summary>
    /// With clear, the projectiles still in flight are removed too.
    /// </summary>
    public void StopSpawning(bool clear = false)
    {
        IsRunning = false;
        if (clear)
        {
            foreach (var p in _spawned)
                if (p != null && p.gameObject.activeInHierarchy)
                    p.PooledRelease();
            _spawned.Clear();
        }
    }

    private void FixedUpdate()
    {
        if (!IsRunning)
            return;

        if (_timed)
        {
            _timeLeft -= Time.fixedDeltaTime;
            if (_timeLeft <= 0f)
            {
                StopSpawning();
                return;
            }
        }

        _untilNext -= Time.fixedDeltaTime * SpeedMult;
        if (_untilNext <= 0f)
        {
            _untilNext = Random.Range(IntervalRange.x, IntervalRange.y);
            spawn();
        }
    }

    private void spawn()
    {
        if (Projectile == null)
            return;

        _spawned.RemoveAll(s => s == null || !s.gameObject.activeInHierarchy);
        var pos = new Vector2(transform.position.x + Random.Range(-0.5f, 0.5f) * SpawnWidth, transform.position.y);
        var p = Projectile.PooledRetain(pos);
        p.velocity = InitialVelocity;
        _spawned.Add(p);
    }
}
