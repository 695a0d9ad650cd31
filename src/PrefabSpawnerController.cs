/*
 * Places pooled prefab instances at random points inside a rectangular region. It retries for a
 * spot far enough from earlier spawns and, when a radius is set, free of colliders on CastMask.
 * Spawned objects are kept in order from oldest to newest, so the instance cap can recycle the
 * earliest one.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabSpawnerController : MonoBehaviour
{
    public HitboxFrameVisualizer SpawnRegion;
    public float MinDistFromPrev = 0.75f;
    public int AttemptsToFindNewPos = 8;
    public float MaxInstances = -1f;
    public float CircleCastRadius = 0.25f;
    public LayerMask CastMask;

    private List<GameObject> _spawnedObjs;

    public void SpawnPrefab(GameObject prefab) {
        if (_spawnedObjs == null) {
            _spawnedObjs = new List<GameObject>();
        } else {
            // Drops entries whose objects Unity has destroyed, so the distance checks and the cap
            // count only live objects.
            _spawnedObjs.RemoveAll(obj => obj == null);
        }

        int attemptsTilGiveUp = 0;
        Vector2 pos;
        // These are half extents, so points fall within the region centred on its position plus
        // its offset.
        float w = SpawnRegion.Data.Size.x * 0.5f;
        float h = SpawnRegion.Data.Size.y * 0.5f;

        // The loop always runs at least once. If every try fails, the last random point is still
        // used.
        do {
            pos.x = SpawnRegion.transform.position.x + SpawnRegion.Data.Offset.x + Random.Range(-w, w);
            pos.y = SpawnRegion.transform.position.y + SpawnRegion.Data.Offset.y + Random.Range(-h, h);
            if (_spawnedObjs.Find(obj => Vector2.Distance(obj.transform.position, pos) < MinDistFromPrev) == null &&
                (CircleCastRadius == 0.0f ||
                 Physics2D.OverlapCircle(pos, CircleCastRadius, CastMask) == null)) {
                break;
            }
            attemptsTilGiveUp++;
        } while (attemptsTilGiveUp < AttemptsToFindNewPos);

        spawnPrefab(prefab, pos);
    }

    public void RemoveAllSpawned() {
        if (_spawnedObjs != null) {
            for (int i = 0; i < _spawnedObjs.Count; ++i) {
                if (_spawnedObjs[i] != null) {
                    _spawnedObjs[i].PooledRelease();
                }
            }
            _spawnedObjs.Clear();
        }
    }

    private void spawnPrefab(GameObject prefab, Vector2 pos) {
        GameObject obj = prefab.PooledRetain(pos);
        // A MaxInstances of zero or less means there is no cap. For example, with a cap of 3 and 3
        // objects stored, the oldest is released and removed before the new one is added, leaving
        // 3.
        if (MaxInstances > 0 && _spawnedObjs.Count >= MaxInstances) {
            if (_spawnedObjs[0] != null) {
                _spawnedObjs[0].PooledRelease();
            }
            _spawnedObjs.RemoveAt(0);
        }
        _spawnedObjs.Add(obj);
    }
}
