/*
 * Moves a fixed list of transforms, plus NPCs looked up by type on every step, along the
 * PathObject on the same GameObject. Awake picks an update delegate from DestinationType and a
 * position setter from AxesAffected. Run records per-object offsets, then FixedUpdate advances one
 * shared timer and calls the update until the timer passes the path's total duration. The offsets
 * array is shared by index: ObjectsToPath take the first slots and NPCs the following ones, and an
 * NPC keeps its slot even when its lookup fails. On completion the callback fires and Halt
 * deactivates the GameObject; Pause and Resume only toggle the running flag.
 */
using UnityEngine;
using XftWeapon;

[RequireComponent(typeof(PathObject))]
public class CutscenePather : MonoBehaviour, Pathing.IPather, IPausable
{
    [BitMask(typeof(Pathing.Axis))]
    public Pathing.Axis AxesAffected = Pathing.Axis.X | Pathing.Axis.Y;
    public bool Complete { get; private set; }

    public Transform[] ObjectsToPath;
    public NPC_type[] NPCSToPath;
    public Pathing.PathDestinationType DestinationType;
    public bool DirectionFromScale;
    public bool InvertDirFromScale;
    public Pathing.PathCompleteDelegate PathCompleteCallback;

    private PathObject _pathObject;
    private bool _running;
    private bool _paused;
    private float _t;
    private float _duration;
    /// <summary>
    /// Per-object values set in Run: the offset from the path start for Relative, or the object's
    /// start world position for ApproachWorld. World does not use them.
    /// </summary>
    private Vector2[] _worldOffsets;

    private UpdateDelegate _update;
    private SetPosDelegate _setPos;

    private delegate void UpdateDelegate();
    private delegate void SetPosDelegate(Transform obj, float x, float y);

    private int getFullLength()
    {
        return
            (ObjectsToPath == null ? 0 : ObjectsToPath.Length) +
            (NPCSToPath == null ? 0 : NPCSToPath.Length);
    }

    private void Awake()
    {
        _pathObject = GetComponent<PathObject>();

        // World needs no per-object data, so only the other two modes allocate offsets here. Run
        // reallocates if the lists have grown since.
        switch (DestinationType)
        {
            case Pathing.PathDestinationType.Relative:
                _update = updateRelative;
                _worldOffsets = new Vector2[getFullLength()];
                break;
            case Pathing.PathDestinationType.World:
                _update = updateWorld;
                break;
            case Pathing.PathDestinationType.ApproachWorld:
                _update = updateApproachWorld;
                _worldOffsets = new Vector2[getFullLength()];
                break;
        }

        bool x = AxesAffected.contains(Pathing.Axis.X);
        bool y = AxesAffected.contains(Pathing.Axis.Y);

        // Only X or only Y selects a single-axis setter; both or neither fall back to setting X
        // and Y.
        if (x && !y)
            _setPos = Pathing.PathingHelpers.setX;
        else if (y && !x)
            _setPos = Pathing.PathingHelpers.setY;
        else
            _setPos = Pathing.PathingHelpers.setXY;
    }

    public void Run()
    {
        // Activating first lets Awake run if the object began inactive, so _pathObject and _update
        // exist before they are read below.
        gameObject.SetActive(true);

        _t = 0f;
        _duration = _pathObject.TotalDuration;
        // With DirectionFromScale the start point depends on each object's facing, so
        // setupPathForObject samples it per object instead.
        Vector2 startPos = DirectionFromScale ? Vector2.zero : _pathObject.GetPositionAtTime(0f);

        if (DestinationType != Pathing.PathDestinationType.World)
        {
            if (_worldOffsets == null || _worldOffsets.Length < getFullLength())
                _worldOffsets = new Vector2[getFullLength()];

            // i carries on from the objects loop into the NPC loop, so NPC offsets land after the
            // object offsets.
            int i = 0;

            if (ObjectsToPath != null)
            {
                for (; i<ObjectsToPath.Length; i++)
                {
                    setupPathForObject(ObjectsToPath[i], startPos, i);
                }
            }

            if (NPCSToPath != null)
            {
                for (int j=0; j<NPCSToPath.Length; j++)
                {
                    var npc = PlayerReference.GetNPC(NPCSToPath[j]);

                    if (npc != null)
                        setupPathForObject(npc.transform, startPos, i);

                    // Incremented even for a missing NPC, so later NPCs keep the slot the update
                    // methods compute as object count plus NPC index.
                    i++;
                }
            }
        }

        _running = true;
        Complete = false;
        // Places everything at its t = 0 point right away instead of waiting for the first
        // FixedUpdate.
        _update();
    }

    public void Run(Transform objectToPath, Pathing.PathCompleteDelegate completeDelegate)
    {
        // Only slot 0 is replaced; any further entries already in ObjectsToPath are pathed as
        // well.
        if (ObjectsToPath.Length == 0)
            ObjectsToPath = new Transform[1];

        ObjectsToPath[0] = objectToPath;
        PathCompleteCallback = completeDelegate;

        Run();
    }

    public void Halt()
    {
        _running = false;
        _paused = false;
        gameObject.SetActive(false);
    }

    public void Pause()
    {
        if (_running)
        {
            _paused = true;
            _running = false;
        }
    }

    public void Resume()
    {
        if (_paused)
        {
            _paused = false;
            _running = true;
        }
    }

    private void FixedUpdate()
    {
        if (_running)
        {
            _t += Time.fixedDeltaTime;
            // The update runs before the completion check, so the last step samples a time past
            // the end, which PathObject takes from its last segment.
            _update();

            if (_t > _duration)
            {
                Complete = true;

                // The callback runs before Halt, so it sees Complete set while the object is still
                // active.
                if (PathCompleteCallback != null)
                    PathCompleteCallback(this);

                Halt();
            }
        }
    }

    private void updateRelative()
    {
        // Without DirectionFromScale one path sample serves every object. With it, the sample is
        // redone per object below using that object's facing.
        Vector2 pos = DirectionFromScale ? Vector2.zero : _pathObject.GetPositionAtTime(_t);
        Vector2 dPos;
        int i = 0;

        if (ObjectsToPath != null)
        {
            i = ObjectsToPath.Length;

            for (int j=0; j<i; j++)
            {
                // The sign of localScale.x, rounded to 1 or -1 and flipped by InvertDirFromScale,
                // becomes the dir that mirrors the path's x around each segment origin.
                if (DirectionFromScale)
                    pos = _pathObject.GetPositionAtTime(_t, 1f, Mathf.RoundToInt(Mathf.Sign(ObjectsToPath[j].localScale.x)) * (InvertDirFromScale ? -1 : 1));

                // The offset keeps the object's starting distance from the path. An object
                // starting at (5,1) on a path starting at (2,0) has offset (3,1), so a path sample
                // of (4,2) puts it at (7,3).
                dPos = pos + _worldOffsets[j];
                _setPos(ObjectsToPath[j], dPos.x, dPos.y);
            }
        }

        if (NPCSToPath != null)
        {
            for (int j=0; j<NPCSToPath.Length; j++)
            {
                // NPCs are looked up again on every step; one that is not found is skipped for
                // that step only.
                var npc = PlayerReference.GetNPC(NPCSToPath[j]);
                if (npc == null) continue;

                if (DirectionFromScale)
                    pos = _pathObject.GetPositionAtTime(_t, 1f, Mathf.RoundToInt(Mathf.Sign(npc.transform.localScale.x)) * (InvertDirFromScale ? -1 : 1));

                dPos = pos + _worldOffsets[i + j];
                _setPos(npc.transform, dPos.x, dPos.y);
            }
        }
    }

    private void updateWorld()
    {
        // World mode puts every object on the same sampled point, whatever its starting place.
        Vector2 pos = _pathObject.GetPositionAtTime(_t);

        if (ObjectsToPath != null)
            foreach (var o in ObjectsToPath)
                _setPos(o, pos.x, pos.y);

        if (NPCSToPath != null)
        {
            foreach (var npc_t in NPCSToPath)
            {
                var npc = PlayerReference.GetNPC(npc_t);

                if (npc != null)
                    _setPos(npc.transform, pos.x, pos.y);
            }
        }
    }

    private void updateApproachWorld()
    {
        Vector2 dPos;
        int i = 0;

        if (ObjectsToPath != null)
        {
            i = ObjectsToPath.Length;

            for (int j=0; j<i; j++)
            {
                // The PathObject is shared, so its first point is moved to this object's recorded
                // start just before sampling. Each object therefore approaches the path from where
                // it started.
                _pathObject.StretchStartPosition(_worldOffsets[j]);
                dPos = _pathObject.GetPositionAtTime(_t);
                _setPos(ObjectsToPath[j], dPos.x, dPos.y);
            }
        }

        if (NPCSToPath != null)
        {
            for (int j=0; j<NPCSToPath.Length; j++)
            {
                var npc = PlayerReference.GetNPC(NPCSToPath[j]);
                if (npc == null) continue;

                _pathObject.StretchStartPosition(_worldOffsets[i + j]);
                dPos = _pathObject.GetPositionAtTime(_t);
                _setPos(npc.transform, dPos.x, dPos.y);
            }
        }
    }

    private void setupPathForObject(Transform obj, Vector2 startPos, int totalIndex)
    {
        switch (DestinationType)
        {
            case Pathing.PathDestinationType.Relative:
                if (DirectionFromScale)
                    startPos = _pathObject.GetPositionAtTime(0f, 1f, Mathf.RoundToInt(Mathf.Sign(obj.localScale.x)) * (InvertDirFromScale ? -1 : 1));

                // The object's world position minus the path's t = 0 point gives the offset that
                // updateRelative adds to later samples.
                _worldOffsets[totalIndex] = (Vector2)obj.transform.position - startPos;
                break;
            case Pathing.PathDestinationType.ApproachWorld:
                // Stores only the start world position, with z dropped; updateApproachWorld
                // stretches the path to begin there.
                _worldOffsets[totalIndex] = obj.transform.position;
                break;
        }
    }
}
