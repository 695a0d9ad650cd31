/*
 * Instantiates a prefab, starts it on a PathController, and keeps a capped list of recent spawns.
 * When the controller reports the paths done, the object leaves the list and gets a DESTROY event
 * through its EventNotifier if it has one, then the current completion callback runs.
 * DestroySpawnedWheels sends the same event and destroys every object still tracked. Activating
 * the spawner as a Switchable spawns one object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathedObjectSpawner : MonoBehaviour, Switchable
{
    public int MaxTrackedObjects = 3;
    public PathController Pather;
    public GameObject PrefabToSpawn;
    public PathController.PathsCompletedDelegate DefaultPathsCompletedCallback;

    private List<GameObject> _spawnedWheels;
    private PathController.PathsCompletedDelegate _pathsCompletedCallback;
    /// <summary>
    /// Created on first use and reused for every DESTROY send.
    /// </summary>
    private EventNotifier.Event _destroyEvent;

    private const string DESTROY_EVENT = "DESTROY";

    public void Spawn(PathController.PathsCompletedDelegate onCompleteCallback = null)
    {
        if (_spawnedWheels == null)
            _spawnedWheels = new List<GameObject>(Mathf.Min(MaxTrackedObjects, 8));

        // Kept in one field, so each Spawn also replaces the callback used for objects spawned
        // earlier.
        if (onCompleteCallback == null)
            _pathsCompletedCallback = DefaultPathsCompletedCallback;
        else
            _pathsCompletedCallback = onCompleteCallback;

        var gameObject = Instantiate(PrefabToSpawn);

        // At the cap, one entry is popped before the new one is pushed to the front; this code
        // only stops tracking the popped object.
        if (_spawnedWheels.Count >= MaxTrackedObjects)
            _spawnedWheels.Pop();

        _spawnedWheels.PushFront(gameObject);

        Pather.RunPaths(onPathsComplete, gameObject.transform);
    }

    public void DestroySpawnedWheels()
    {
        if (_spawnedWheels == null) return;

        if (_destroyEvent == null)
            _destroyEvent = new EventNotifier.Event(DESTROY_EVENT);

        for (int i=0; i<_spawnedWheels.Count; i++)
        {
            // Skips objects already destroyed elsewhere.
            if (_spawnedWheels[i] != null)
            {
                var notifier = _spawnedWheels[i].GetComponent<EventNotifier>();

                if (notifier != null)
                    notifier.SendEvent(_destroyEvent, false);

                Destroy(_spawnedWheels[i]);
            }
        }
        
        _spawnedWheels.Clear();
    }

    private void onPathsComplete(Transform pathedObject)
    {
        // A destroyed object compares equal to null in Unity, so dead entries are purged instead
        // of looked up.
        if (pathedObject == null)
            _spawnedWheels.RemoveAll((GameObject go) => go == null);
        else
        {
            _spawnedWheels.Remove(pathedObject.gameObject);
            var notifier = pathedObject.GetComponent<EventNotifier>();

            if (notifier != null)
            {
                if (_destroyEvent == null)
                    _destroyEvent = new EventNotifier.Event(DESTROY_EVENT);
                
                notifier.SendEvent(_destroyEvent, false);
            }
        }

        if (_pathsCompletedCallback != null)
            _pathsCompletedCallback(pathedObject);
    }
    
    #region Switchable
    public void Activate(bool animate)
    {
        Spawn();
    }

    public void Deactivate(bool animate)
    {

    }

    public void Unlock()
    {
        
    }
    #endregion
}
