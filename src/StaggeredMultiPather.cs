/*
 * Paths many objects along one PathObject, each started independently with its own timer, offset
 * and delegates held in a PatherEntry, so objects can join at different moments. Run builds the
 * entry, choosing the update by DestinationType and the setter by AxesAffected, then adds it and
 * places the object at t = 0. FixedUpdate advances every entry and removes it, calling its
 * completion delegate, when its time passes the duration or its object has been destroyed. In
 * ApproachWorld mode the shared PathObject is stretched per entry just before that entry is
 * sampled.
 */
using System.Collections.Generic;
using UnityEngine;
using XftWeapon;

[RequireComponent(typeof(PathObject))]
public class StaggeredMultiPather : MonoBehaviour, Pathing.IPather, IPausable
{
    /// <summary>
    /// Holds everything one pathed object needs; duration is read once in Run, so later changes to
    /// segment durations don't affect it.
    /// </summary>
    private class PatherEntry
    {
        public Transform objectToPath;
        public float t;
        public float duration;
        public Vector2 worldOffset;

        public Pathing.PathCompleteDelegate pathsCompletedCallback;
        public UpdateDelegate update;
        public SetPosDelegate setPos;
    }

    private delegate void UpdateDelegate(PatherEntry entry);
    private delegate void SetPosDelegate(Transform obj, float x, float y);

    public int MaxSimultaneousPathedObjects = 10;
    [BitMask(typeof(Pathing.Axis))]
    public Pathing.Axis AxesAffected = Pathing.Axis.X | Pathing.Axis.Y;

    public Pathing.PathDestinationType DestinationType;
    public bool DirectionFromScale;
    public bool InvertDirFromScale;

    private PathObject _pathObject;
    private List<PatherEntry> _patherEntries;

    private void Awake()
    {
        _pathObject = GetComponent<PathObject>();
        _patherEntries = new List<PatherEntry>();
    }

    public void Run(Transform objectToPath, Pathing.PathCompleteDelegate completeDelegate)
    {
        // At the cap a new object is logged and dropped, and its completion delegate is never
        // called.
        if (_patherEntries.Count >= MaxSimultaneousPathedObjects)
        {
            Debug.LogError("Pathed objects at max on StaggeredMultiPather " + gameObject.name + ", ignoring pather " + objectToPath.gameObject.name + ".");
            return;
        }

        PatherEntry pathEntry = new PatherEntry();
        pathEntry.objectToPath = objectToPath;
        pathEntry.t = 0f;
        pathEntry.pathsCompletedCallback = completeDelegate;
        pathEntry.duration = _pathObject.TotalDuration;

        // With DirectionFromScale the start depends on the object's facing and is recomputed in
        // setupPathForEntry.
        Vector2 startPos = DirectionFromScale ? Vector2.zero : _pathObject.GetPositionAtTime(0f);

        if (DestinationType != Pathing.PathDestinationType.World)
            setupPathForEntry(pathEntry, startPos);

        switch (DestinationType)
        {
            case Pathing.PathDestinationType.Relative:
                pathEntry.update = updateRelative;
                break;
            case Pathing.PathDestinationType.World:
                pathEntry.update = updateWorld;
                break;
            case Pathing.PathDestinationType.ApproachWorld:
                pathEntry.update = updateApproachWorld;
                break;
        }

        bool x = AxesAffected.contains(Pathing.Axis.X);
        bool y = AxesAffected.contains(Pathing.Axis.Y);

        // Only X or only Y picks a single-axis setter; both or neither set X and Y.
        if (x && !y)
            pathEntry.setPos = Pathing.PathingHelpers.setX;
        else if (y && !x)
            pathEntry.setPos = Pathing.PathingHelpers.setY;
        else
            pathEntry.setPos = Pathing.PathingHelpers.setXY;

        _patherEntries.Add(pathEntry);
        // Added before the first update, which places the object at its t = 0 point straight away.
        pathEntry.update(pathEntry);
    }

    public void Halt()
    {

    }

    public void Pause()
    {
        
    }

    public void Resume()
    {
        
    }

    private void FixedUpdate()
    {
        if (_patherEntries.Count > 0)
        {
            PatherEntry pathEntry;

            // The index advances only when an entry is kept, because RemoveAt shifts the next
            // entry into slot i.
            for (int i=0; i<_patherEntries.Count;)
            {
                pathEntry = _patherEntries[i];

                // A destroyed object compares equal to null; its entry is removed and still
                // reported as complete.
                if (pathEntry.objectToPath == null)
                {
                    _patherEntries.RemoveAt(i);

                    // Removed before the callback runs, so the callback sees the list without this
                    // entry.
                    if (pathEntry.pathsCompletedCallback != null)
                        pathEntry.pathsCompletedCallback(this);

                    continue;
                }

                pathEntry.t += Time.fixedDeltaTime;
                // Updated before the end check, so the final step samples just past the duration.
                pathEntry.update(pathEntry);

                if (pathEntry.t > pathEntry.duration)
                {
                    _patherEntries.RemoveAt(i);

                    if (pathEntry.pathsCompletedCallback != null)
                        pathEntry.pathsCompletedCallback(this);
                }
                else i++;
            }
        }
    }

    private void setupPathForEntry(PatherEntry entry, Vector2 startPos)
    {
        switch (DestinationType)
        {
            case Pathing.PathDestinationType.Relative:
                if (DirectionFromScale)
                    startPos = _pathObject.GetPositionAtTime(0f, 1f, Mathf.RoundToInt(Mathf.Sign(entry.objectToPath.localScale.x)) * (InvertDirFromScale ? -1 : 1));

                // The offset from the path's t = 0 point to the object is added to every later
                // sample. Example: an object at (5,1) with the path starting at (2,0) gives (3,1).
                entry.worldOffset = (Vector2)entry.objectToPath.position - startPos;
                break;
            case Pathing.PathDestinationType.ApproachWorld:
                // Only the start world position is kept; updateApproachWorld stretches the path to
                // begin there.
                entry.worldOffset = entry.objectToPath.position;
                break;
        }
    }

    private void updateRelative(PatherEntry entry)
    {
        Vector2 pos = DirectionFromScale ? Vector2.zero : _pathObject.GetPositionAtTime(entry.t);

        // The sign of localScale.x, as 1 or -1 and flipped by InvertDirFromScale, mirrors the
        // path's x on each step, so turning the object mid-path turns the path too.
        if (DirectionFromScale)
            pos = _pathObject.GetPositionAtTime(entry.t, 1f, Mathf.RoundToInt(Mathf.Sign(entry.objectToPath.localScale.x)) * (InvertDirFromScale ? -1 : 1));

        Vector2 dPos = pos + entry.worldOffset;
        entry.setPos(entry.objectToPath, dPos.x, dPos.y);
    }

    private void updateWorld(PatherEntry entry)
    {
        Vector2 pos = _pathObject.GetPositionAtTime(entry.t);
        entry.setPos(entry.objectToPath, pos.x, pos.y);
    }

    private void updateApproachWorld(PatherEntry entry)
    {
        // The PathObject is shared by all entries, so its start is reset to this entry's start
        // before every sample.
        _pathObject.StretchStartPosition(entry.worldOffset);
        Vector2 dPos = _pathObject.GetPositionAtTime(entry.t);
        entry.setPos(entry.objectToPath, dPos.x, dPos.y);
    }
}
