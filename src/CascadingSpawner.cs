/*
 * Sends lerpers outward from a start point toward matching end points. While they move, it drops
 * pooled prefabs on the ground beneath each one at a fixed interval. Begin launches every lerper
 * at Speed and records the longest travel time. FixedUpdate spawns every SpawnInterval and
 * deactivates the object once that time has passed.
 */
using UnityEngine;

public class CascadingSpawner : MonoBehaviour, IPausable {
    public PositionLerper[] Lerpers;
    [Tooltip("Should have the same number of entries as 'Lerpers'")]
    public Transform[] EndPoints;
    public float Speed = 5f;
    public float SpawnInterval = 0.5f;
    public float SpawnYOffset = 0.15f;
    public GameObject SpawnPrefab;
    public LayerMask GroundLayers;
    public bool FlipScaleBasedOnXDiff;

    public bool UseMaxDist;
    [NaughtyAttributes.ShowIf("UseMaxDist")]
    public float MaxDist = 6f;

    [NaughtyAttributes.Button("Test")]
    public void Test() {
        Begin(transform.position);
    }

    float _t, _spawnT, _maxDuration;
    float[] _minYs;
    const float RAYCAST_BUFFER = .25f;
    const float RAYCAST_DIST = 10f;

    public void Begin(Vector2 pos) {
        gameObject.SetActive(true);

        transform.SetPosition2D(pos);

        if (_minYs == null) {
            _minYs = new float[Lerpers.Length];
        }

        _t = _spawnT = _maxDuration = 0f;

        for(int i = 0; i < Lerpers.Length; i++) {
            Lerpers[i].transform.SetLocalPosition2D(Vector2.zero);
            var dir = (Vector2)EndPoints[i].position - (Vector2)transform.position;
            var d = dir.magnitude;
            dir.Normalize();

            if (UseMaxDist) {
                // d is a magnitude, so only the upper bound applies. Example: an end point 10
                // units away with MaxDist 6 travels 6 units, taking 6 / 5 = 1.2 s at the default
                // Speed.
                d = Mathf.Clamp(d, -MaxDist, MaxDist);
            }

            var duration = d / Speed;

            if (duration > _maxDuration) _maxDuration = duration;

            Lerpers[i].BeginLerp((Vector2)transform.position + (dir * d), duration);

            _minYs[i] = pos.y;
        }
    }

    void FixedUpdate() {
        _t += Time.fixedDeltaTime;
        _spawnT += Time.fixedDeltaTime;

        if (_t >= _maxDuration) {
            gameObject.SetActive(false);
            return;
        }

        if (_spawnT >= SpawnInterval) {
            _spawnT = 0f;
            spawn();
        }
    }

    void spawn() {
        for (int i = 0; i < Lerpers.Length; i++) {
            if (Lerpers[i].IsRunning) {
                var pos = Lerpers[i].transform.position;
                // The ray starts just above the last ground height found in this lane, not at the
                // lerper's height. That height changes only on a hit, so a lane over a gap keeps
                // its previous height.
                pos.y = _minYs[i] + RAYCAST_BUFFER;

                var hit = Physics2D.Raycast(pos, Vector2.down, RAYCAST_DIST, GroundLayers);
                if (hit.collider != null) {
                    pos.y = hit.point.y + SpawnYOffset;
                    _minYs[i] = pos.y;
                }

                var obj = SpawnPrefab.PooledRetain(pos);

                // Facing depends on the end point's side of the spawner: scale x is 1 when it lies
                // to the right and -1 otherwise.
                if (EndPoints[i].position.x > transform.position.x) {
                    // right
                    obj.transform.SetScaleX(1);
                } else {
                    // left
                    obj.transform.SetScaleX(-1);
                }
            }
        }
    }
}
