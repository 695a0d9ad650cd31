/*
 * Hooks a monster's death to a kill tracker. BindNPC must run first; it subscribes OnDeath to the
 * brain's death delegate and stores the tracker and soul prefab that OnDeath uses.
 */
using UnityEngine;


public class KillTrackedMonster : MonoBehaviour {

    MonsterKillTracker Tracker;
    PooledObject soulPrefab;
    NPCBrain npcRef;

    public void BindNPC(NPCBrain brain, MonsterKillTracker tracker, PooledObject soul)
    {
        npcRef = brain;
        brain.deathDelegate += OnDeath;
        Tracker = tracker;
        soulPrefab = soul;
    }

    public void OnDeath()
    {   
        // Deaths are ignored once the tracker is closed or was never bound.
        if(Tracker != null  && !Tracker.IsClosed)
        {
            Tracker.IncrementKillCount();
            Tracker.OnMonsterKilled(npcRef);

            if (soulPrefab != null)
            {
                // The soul is taken from its pool, placed at the dead monster and handed to the
                // tracker.
                PooledObject soul = soulPrefab.Retain();
                soul.transform.position = this.transform.position;
                Tracker.TrackSoul(soul);
            }
        }
    }
}
