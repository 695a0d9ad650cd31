/*
 * Spawns the ogre boss's bladed wheels on a repeating random interval, cycling through
 * AutoWheelPathers in order. Every wheel spawned here, and any wheel that finishes a path on the
 * two manual pathers, goes to onBladePathComplete, which drops its loot and destroys it.
 * EnableSpawning sets the interval range and restarts the timer, and DisableSpawning pauses it.
 * OnBossDeath also clears the wheels from every pather.
 */
using UnityEngine;

public class OgreBossBladeSpawnController : MonoBehaviour, IPausable
{
    public PathedObjectSpawner[] AutoWheelPathers;
    public PathedObjectSpawner ManualWheelPatherA;
    public PathedObjectSpawner ManualWheelPatherB;

    private Timer _autoSpawnTimer;
    private Vector2 _intervalRange;
    /// <summary>
    /// Starts at -1 so the first spawn uses index 0.
    /// </summary>
    private int _prevAutoSpawnIndex = -1;
    private const int MAX_ACTIVE_WHEELS = 3;

    private void Awake()
    {
        _autoSpawnTimer = new Timer(1, true, false, onAutoSpawn);

        if(ManualWheelPatherA != null)
        {
            // The manual pathers are optional. Wheels they finish go through the same
            // loot-and-destroy callback.
            ManualWheelPatherA.DefaultPathsCompletedCallback = onBladePathComplete;
        }

        if (ManualWheelPatherB != null)
        {
            ManualWheelPatherB.DefaultPathsCompletedCallback = onBladePathComplete;
        }
    }

    public void EnableSpawning(Vector2 intervalRange)
    {
        _intervalRange = intervalRange;
        
        _autoSpawnTimer.reset(Random.Range(_intervalRange.x, _intervalRange.y));
        _autoSpawnTimer.start();
    }

    public void DisableSpawning()
    {
        _autoSpawnTimer.Paused = true;
    }

    public void OnBossDeath()
    {
        DisableSpawning();
        DestroySpawnedWheels();
    }

    public void DestroySpawnedWheels()
    {
        for(int i = 0; i < AutoWheelPathers.Length; i++)
        {
            AutoWheelPathers[i].DestroySpawnedWheels();
        }

        if (ManualWheelPatherA != null)
            ManualWheelPatherA.DestroySpawnedWheels();

        if (ManualWheelPatherB != null)
            ManualWheelPatherB.DestroySpawnedWheels();
    }

    private void FixedUpdate()
    {
        _autoSpawnTimer.update();
    }

    private void onAutoSpawn()
    {
        // Round robin: with three pathers the index runs 0, 1, 2, 0 and so on. The next random
        // interval is drawn before the spawn happens.
        ++_prevAutoSpawnIndex;
        if (_prevAutoSpawnIndex >= AutoWheelPathers.Length)
            _prevAutoSpawnIndex = 0;

        _autoSpawnTimer.reset(Random.Range(_intervalRange.x, _intervalRange.y));
        _autoSpawnTimer.start();

        AutoWheelPathers[_prevAutoSpawnIndex].Spawn(onBladePathComplete);
    }

    private void onBladePathComplete(Transform pathedObject)
    {
        // A null transform is ignored.
        if (pathedObject == null)
            return;

        BonusLootDropper lootDropper = pathedObject.GetComponent<BonusLootDropper>();
        if(lootDropper != null)
        {
            lootDropper.SpawnLoot();
        }
        else
        {
            Debug.LogWarning("No loot dropper found on ogre boos wheel blade that should spawn stones!");
        }

        // The wheel is destroyed whether or not a loot dropper was found.
        Destroy(pathedObject.gameObject);
    }
}
