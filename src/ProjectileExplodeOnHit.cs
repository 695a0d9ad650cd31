using System;
using UnityEngine;

/// <summary>
/// Blows a projectile up on its first contact with ExplodeOnLayers: an explosion effect, and with
/// SpawnLeftovers a lingering leftover (a flame) that dies after LeftoverLifespan. The owner hears
/// of the projectile's removal and of each leftover's creation and removal.
/// </summary>
public class ProjectileExplodeOnHit : MonoBehaviour, IPausable
{
    public LayerMask ExplodeOnLayers;
    public GameObject ExplosionPrefab;
    public LifespanLimiter LeftoverPrefab;
    public bool SpawnLeftovers;
    public float LeftoverLifespan = 2f;

    public Action<GameObject> ObjectRemovedCallback;
    public Action<GameObject> LeftoversCreatedCallback;
    public LifespanLimiter.LifespanOverDelegate LeftoverRemovedCallback;

    private bool _exploded;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        hit(collision.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D target)
    {
        hit(target.gameObject);
    }

    private void hit(GameObject other)
    {
        if (_exploded || !ExplodeOnLayers.ContainsLayer(other.layer))
            return;

        _exploded = true;
        if (ExplosionPrefab != null)
            ExplosionPrefab.PooledRetain(transform.position);

        if (SpawnLeftovers && LeftoverPrefab != null)
        {
            var leftover = LeftoverPrefab.PooledRetain(transform.position);
            leftover.SetLifespan(LeftoverLifespan);
            leftover.LifespanOverCallback = LeftoverRemovedCallback;
            if (LeftoversCreatedCallback != null)
                LeftoversCreatedCallback(leftover.gameObject);
        }

        if (ObjectRemovedCallback != null)
            ObjectRemovedCallback(gameObject);
        Destroy(gameObject);
    }
}
