/*
 * Decides when ogre minions may spawn in the boss fight and starts the bomber spawn cutscenes.
 * CanSpawnMinion combines three gates: the enabled flag set by EnableSpawning, a cooldown Timer
 * created or restarted by OnMinionSpawn and ticked in FixedUpdate, and, when TrackCounts is on, a
 * live count capped at MaxCount. SpawnOgreBombers raises that count, and a "monsterkill" listener,
 * present only while counting and enabled, lowers it for killed ogres. HaltCutscenes switches
 * every bomber cutscene off.
 */
using UnityEngine;

public class OgreBossMinionSpawnController : MonoBehaviour, IPausable
{
    public Cutscene_starter[] OgreBomberSpawnScenes;

    public float SpawnCooldown = 8.0f;

    public MinionSpawnType SpawnType = MinionSpawnType.All;

    public bool TrackCounts = false;

    [NaughtyAttributes.ShowIf("TrackCounts")]
    public int MaxCount = 1;

    /// <summary>
    /// Stays null until the first OnMinionSpawn, and while null the cooldown gate in CanSpawnMinion
    /// passes.
    /// </summary>
    private Timer _cooldown;
    private bool _spawningEnabled = false;
    private bool _autoStartCooldown;

    private int _spawnedCount = 0;

    public void EnableSpawning(bool enable, bool autoStartCooldown)
    {
        if (TrackCounts)
        {
            // The listener is added only on a disabled-to-enabled change and removed only on the
            // reverse, so repeated calls with the same flag never register it twice.
            if (enable && !_spawningEnabled)
            {
                GlobalEvents.Listen("monsterkill", this, onMonsterKill);
            }
            else if (!enable && _spawningEnabled)
            {
                GlobalEvents.RemoveListenersForOwnerAndEventName(this, "monsterkill");
            }
        }

        _spawningEnabled = enable;
        _autoStartCooldown = autoStartCooldown;
    }

    private void onMonsterKill(EventNotifier.Event e)
    {
        monsterkill mk = e as monsterkill;
        // Only kills whose object carries NPCOgreBrain touch the count. Other monster deaths leave
        // it unchanged.
        if (mk.monsterid.GetComponent<NPCOgreBrain>() != null)
        {
            _spawnedCount = _spawnedCount.Approach(0, 1);
            if(_autoStartCooldown)
            {
                // When auto-start was requested, each counted kill also restarts the spawn
                // cooldown.
                OnMinionSpawn();
            }
        }
    }

    public void SpawnOgreBombers()
    {
        switch(SpawnType)
        {
            case MinionSpawnType.FarthestFromHero:
                float maxDistance = 0;
                float cuteDistance;
                Cutscene_starter cutene = null;
                foreach (Cutscene_starter cute in OgreBomberSpawnScenes)
                {
                    cuteDistance = Vector2.Distance(PlayerReference.Transform.position, cute.transform.position);
                    // The null test makes the first entry the initial pick even at distance 0. The
                    // strict comparison keeps the earlier entry on a tie. With an empty array
                    // nothing starts.
                    if (cuteDistance > maxDistance || cutene == null)
                    {
                        maxDistance = cuteDistance;
                        cutene = cute;
                    }
                }
                if(cutene != null)
                {
                    cutene.StartManually();
                    if (TrackCounts)
                    {
                        _spawnedCount++;
                    }
                }
                break;
            case MinionSpawnType.All:
            default:
                // The count rises once per cutscene, so with three scenes and MaxCount 1 it
                // reaches 3 and blocks spawns until kills bring it below 1.
                for (int i = 0; i < OgreBomberSpawnScenes.Length; i++)
                {
                    OgreBomberSpawnScenes[i].StartManually();
                    if(TrackCounts)
                    {
                        _spawnedCount++;
                    }
                }
                break;
        }
    }

    public void HaltCutscenes()
    {
        for (int i = 0; i < OgreBomberSpawnScenes.Length; i++)
        {
            OgreBomberSpawnScenes[i].isON = false;
            OgreBomberSpawnScenes[i].gameObject.SetActive(false);
        }
    }

    public bool CanSpawnMinion()
    {
        // Example: TrackCounts on, MaxCount 1, one minion alive gives false even with the cooldown
        // done, until a kill lowers the count.
        return _spawningEnabled
            && (_cooldown == null || _cooldown.Completed)
            && (!TrackCounts || _spawnedCount < MaxCount);
    }

    public void OnMinionSpawn()
    {
        // The first call creates the timer. Later calls reuse it through resetAndStart.
        if (_cooldown == null)
        {
            _cooldown = new Timer(SpawnCooldown);
        }
        else
        {
            _cooldown.resetAndStart();
        }
    }

    private void FixedUpdate()
    {
        if (_cooldown != null)
        {
            _cooldown.update();
        }
    }

    public enum MinionSpawnType
    {
        All,
        FarthestFromHero
    }
}
