using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Emits pooled sprite particles while enabled: one every random ParticleIntervalRange seconds,
/// somewhere in SpawnArea around this transform, with a random velocity. The particles end
/// themselves through their LifespanLimiter; ClearLifespans ends them all at once.
/// </summary>
public class SimpleParticleEmitter : MonoBehaviour, IPausable
{
    public LifespanLimiter[] ParticlePrefabs;
    public Vector2 ParticleIntervalRange = new Vector2(0.05f, 0.1f);
    public Vector2 SpawnArea;
    public Vector2 MinVelocity, MaxVelocity;

    private readonly List<LifespanLimiter> _alive = new List<LifespanLimiter>();
    private float _untilNext;

    private void FixedUpdate()
    {
        _untilNext -= Time.fixedDeltaTime;
        if (_untilNext > 0f || ParticlePrefabs.Length == 0)
            return;

        _untilNext = Random.Range(ParticleIntervalRange.x, ParticleIntervalRange.y);
        Vector2 pos = (Vector2)transform.position + new Vector2(Random.Range(-0.5f, 0.5f) * SpawnArea.x, Random.Range(-0.5f, 0.5f) * SpawnArea.y);
        var particle = ParticlePrefabs[Random.Range(0, ParticlePrefabs.Length)].PooledRetain(pos);
        var body = particle.GetComponent<Rigidbody2D>();
        if (body != null)
            body.velocity = new Vector2(Random.Range(MinVelocity.x, MaxVelocity.x), Random.Range(MinVelocity.y, MaxVelocity.y));

        _alive.RemoveAll(p => p == null || !p.gameObject.activeInHierarchy);
        _alive.Add(particle);
    }

    /// <summary>
    /// Ends every particle this emitter spawned that is still alive.
    /// </summary>
    public void ClearLifespans()
    {
        foreach (var p in _alive)
            if (p != null && p.gameObject.activeInHierarchy)
                p.Die();
        _alive.Clear();
    }
}
