/*
 * Respawns upgrade pickups from a fixed loot list when a short timer fires, and spawns single loot
 * prefabs on request, registering each upgrade with EntityTracker under a key built from the
 * owning WorldEntity. OnStartAsConsumed must run first, because it creates the timer. OnFirstLoad
 * then pauses the timer while RoomLoadingManager reports a room offset for this object, and
 * re-checks that after every POST_ROOM_SWITCH. FixedUpdate advances the timer, whose callback is
 * OnUpgradeRespawn.
 */
using LogicSpawn;
using UnityEngine;

public class LootSpawner : MonoBehaviour, IPausable
{
    private const float UPGRADE_RESPAWN_DELAY = 0.001f;
    private Timer _upgradeRespawnTimer = null;

    [HideInInspector] public GameObject[] loot;

    public void OnStartAsConsumed() {
        _upgradeRespawnTimer = new Timer(UPGRADE_RESPAWN_DELAY, false, false, OnUpgradeRespawn);
    }

    void OnFirstLoad() {
        if(_upgradeRespawnTimer != null) {
            _upgradeRespawnTimer.Paused = (RoomLoadingManager.GetRoomOffsetForObject(transform) != null);
            GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostTransition);
        }
    }

    void FixedUpdate() {
        if(_upgradeRespawnTimer != null) _upgradeRespawnTimer.update();
    }

    public void SpawnLoot(GameObject lootPrefab)
    {
        if(lootPrefab == null) {
            Debug.LogError("Prefab to spawn for loot is null! object: "+gameObject.name);
            return;
        }

        // The prefab is instantiated before any tracker check; the check below only decides
        // whether the copy gets a key and is registered.
        GameObject spawned = Instantiate(lootPrefab, transform.position, Quaternion.identity);

        pickup upgradePickup = spawned.GetComponent<pickup>();
        if(upgradePickup != null && upgradePickup.Upgrade != null) {
            string key = getUpgradeLootEntityKey(lootPrefab);
            if(EntityTracker.CanSpawn(key)) {
                spawned.GetComponent<WorldEntity>().EntityKey = key;
                EntityTracker.Spawn(key);
            }
        }
    }

    /// <summary>
    /// Example: a root EntityKey of room_a_chest and a prefab named upgrade give
    /// room_a_chest_upgrade. The component's own WorldEntity wins over a parent's.
    /// </summary>
    string getUpgradeLootEntityKey(GameObject lootPrefab) {
        WorldEntity entityRoot = GetComponent<WorldEntity>();
        if(entityRoot == null) entityRoot = GetComponentInParent<WorldEntity>();
        if(entityRoot == null) {
            Debug.LogError("Missing WorldEntity component on LootSpawner object "+gameObject.name);
            return "BROKEN_LOOT_"+lootPrefab.name;
        }

        return entityRoot.EntityKey+"_"+lootPrefab.name;
    }

    public void OnUpgradeRespawn() {
        //unbind the event
        GlobalEvents.RemoveListenersForOwnerAndEventName(this, "POST_ROOM_SWITCH");
        
        //spawn anything needed
        for (int i = 0; i < loot.Length; i++)
        {
            // Only upgrade entries the tracker still allows are respawned; other loot in the list
            // is left out.
            GameObject lootObj = loot[i];
            pickup lootPickup = lootObj.GetComponent<pickup>();
            if(lootPickup != null && lootPickup.Upgrade != null && EntityTracker.CanSpawn(getUpgradeLootEntityKey(lootObj))) {
                SpawnLoot(lootObj);
            }
        }
    }

    void onPostTransition(EventNotifier.Event e) {
        if(_upgradeRespawnTimer != null) _upgradeRespawnTimer.Paused = (RoomLoadingManager.GetRoomOffsetForObject(transform) != null);
    }
}
