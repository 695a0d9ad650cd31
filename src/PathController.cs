/*
 * Runs every IPather found among its children on one transform at once and reports when all of
 * them have finished. RunPaths creates a PathEntry and gives its onPathComplete to each pather.
 * The entry counts completions and, when the count reaches the number of pathers, calls the
 * caller's delegate and removes itself from the list. Halt, Pause and Resume are forwarded to
 * every pather, and Halt also drops all entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathController : MonoBehaviour, IPausable
{
    public delegate void PathsCompletedDelegate(Transform pathedObject);
    private delegate void RemovePathEntryDelegate(PathEntry toRemove);

    /// <summary>
    /// One is created per RunPaths call; the pathers keep it alive by holding its onPathComplete.
    /// </summary>
    private class PathEntry
    {
        public Transform objectToPath;
        public int pathsComplete;
        public int totalPaths;
        public PathsCompletedDelegate pathsCompletedCallback;
        public RemovePathEntryDelegate removeEntryCallback;

        public void onPathComplete(Pathing.IPather pather)
        {
            pathsComplete++;

            // With no pathers totalPaths is 0 and this is never reached, so the entry stays until
            // Halt clears the list.
            if (pathsComplete == totalPaths)
            {
                if (pathsCompletedCallback != null)
                    pathsCompletedCallback(objectToPath);

                removeEntryCallback(this);
            }
        }
    }

    public bool IsRunning
    {
        // True while any RunPaths call is still waiting on its pathers.
        get { return _pathEntries != null && _pathEntries.Count > 0; }
    }

    public int MaxSimultaneousPathedObjects = 5;
    public bool RunOnStart;
    public Transform DefaultObjectToPath;
    public bool FlipXScaleOfObject;

    private Pathing.IPather[] _paths;
    private List<PathEntry> _pathEntries;

    private void Awake()
    {
        // Collected once, so pathers added to children later are not used.
        _paths = GetComponentsInChildren<Pathing.IPather>();
        _pathEntries = new List<PathEntry>();
    }

    private void Start()
    {
        if (RunOnStart)
            RunPaths(null);
    }

    public void RunPaths(PathsCompletedDelegate pathsCompletedDelegate)
    {
        RunPaths(pathsCompletedDelegate, DefaultObjectToPath);
    }

    public void RunPaths(PathsCompletedDelegate pathsCompletedDelegate, Transform objectToPath)
    {
        // Once MaxSimultaneousPathedObjects entries are waiting, further calls are logged and
        // dropped without calling the delegate.
        if (_pathEntries.Count >= MaxSimultaneousPathedObjects)
        {
            Debug.LogError("Pathed objects at max on path controller " + gameObject.name + ", ignoring pather " + objectToPath.gameObject.name + ".");
            return;
        }

        PathEntry pathEntry = new PathEntry();
        pathEntry.pathsCompletedCallback = pathsCompletedDelegate;
        pathEntry.pathsComplete = 0;
        pathEntry.totalPaths = _paths.Length;
        pathEntry.objectToPath = objectToPath;
        pathEntry.pathsCompletedCallback = pathsCompletedDelegate;
        pathEntry.removeEntryCallback = removeCompletedEntry;

        for (int i=0; i<_paths.Length; i++)
        {
            _paths[i].Run(objectToPath, pathEntry.onPathComplete);
        }

        // The flip comes after each pather's Run, so any scale those calls read was still
        // unflipped.
        if (FlipXScaleOfObject)
            objectToPath.SetScaleX(-objectToPath.localScale.x);

        // Added after the pathers start; CutscenePather and StaggeredMultiPather report completion
        // only from FixedUpdate, not during Run.
        _pathEntries.Add(pathEntry);
    }

    public void Halt()
    {
        for (int i=0; i<_paths.Length; i++)
        {
            _paths[i].Halt();
        }

        if (_pathEntries != null)
            _pathEntries.Clear();
    }

    public void Pause()
    {
        for (int i=0; i<_paths.Length; i++)
        {
            _paths[i].Pause();
        }
    }

    public void Resume()
    {
        for (int i=0; i<_paths.Length; i++)
        {
            _paths[i].Resume();
        }
    }

    private void removeCompletedEntry(PathEntry toRemove)
    {
        _pathEntries.Remove(toRemove);
    }
}
