/*
 * Returns this object to the pool when a "boss_dead" event arrives.
 */
using UnityEngine;

public class BossTrackedEntity : MonoBehaviour {
    void Start() {
        GlobalEvents.Listen("boss_dead", this, onBossDead);
    }

    void onBossDead(EventNotifier.Event e) {
        gameObject.PooledRelease();
    }
}
