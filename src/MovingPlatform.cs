/*
 * Moves a platform along a path of points set relative to where it starts, stepping its
 * Rigidbody2D toward the next point on each physics tick at the current speed. InitializePath
 * builds the working list by putting a start point at offset zero in front, so index 0 is the
 * spawn position and carries StartDelay and StartSpeed. On arrival the platform snaps to the
 * point, takes that point's speed, waits out its Delay if positive, and picks the next index by
 * movementBehavior. canMove gates movement and is changed by Switchable, Toggle and the Once
 * behaviour, while a room-switch event for this scene returns the platform to point 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingPlatform : MonoBehaviour, IPausable, Switchable {
    [System.Serializable]
    public class PathPoint {
        public Vector2 Position;
        public float Delay = 0, Speed = 0;
        [HideInInspector]
        public Vector2 WorldPosition;
    }

    public enum Behavior {
        Back_Forth, Loop, Once
    }

    public Behavior movementBehavior;
    public Rigidbody2D rigi;
    public bool canMove;
    public PathPoint[] pathPoints;
    public float StartDelay = 0f, StartSpeed = 1f;
    Timer _movementDelay;
    private float _speed;
    private int _currentPoint = 0, _direction = 1, _nextPoint;
	List<PathPoint> _movementPoints;
    
    void Awake ()
    {
        _movementDelay = new Timer(StartDelay, false, StartDelay > 0);
        InitializePath();
        _currentPoint = 0;
        // With no configured points the list holds only the start point, so the target is index 0,
        // the platform's own position.
        _nextPoint = _movementPoints.Count > 1 ? 1 : 0;
        _speed = StartSpeed;

        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onReset);
    }

    void onReset(EventNotifier.Event e)
    {
        if (RoomLoadingManager.GetCurrentRoomName() == gameObject.scene.name)
        {
            ResetPlatform();
            // Snapping to point 0 before InitializePath keeps the rebuilt world positions equal to
            // the old ones, since they are offsets from the current transform.
            transform.SetPosition2D(_movementPoints[0].WorldPosition);
            InitializePath();
        }
    }

    void InitializePath ()
    {
        _movementPoints = new List<PathPoint>(pathPoints);
        // This point has a zero Position, so its world position is wherever the transform is when
        // the path is built.
        _movementPoints.Insert(0, new PathPoint() { Delay = StartDelay, Speed = StartSpeed });

        foreach (PathPoint point in _movementPoints)
            point.WorldPosition = point.Position + transform.position.xy();

        if(_movementPoints.Count < 1)
            Debug.LogWarning("Not enough path points specified to make the platform move");
    }

	void FixedUpdate () {
        if (_movementDelay != null) _movementDelay.update();
        if (canMove)
            MovePlatform();
	}

	void ResetPlatform () {
        _currentPoint = 0;
        var countMinus1 = Mathf.Max(0, _movementPoints.Count - 1);
        _direction = 1; _nextPoint = Mathf.Min(1, countMinus1);
        _speed = _movementPoints[0].Speed;
	}

    #region Switchable
    void Switchable.Activate(bool animate = true)
    {
        canMove = true;
    }

    void Switchable.Deactivate(bool animate = true)
    {
        canMove = false;
    }

    void Switchable.Unlock()
    {
        //nothing
    }
    #endregion

    public void Toggle ()
    {
        canMove = !canMove;
    }

    void MovePlatform () {
        // While the delay timer runs the platform holds still and resumes once it stops.
        if (_movementDelay != null && !_movementDelay.IsRunning && enabled)
        {
            float DistanceMovedThisFrame = _speed * Time.fixedDeltaTime;
            Vector2 Offset = (_movementPoints[_nextPoint].WorldPosition - transform.position.xy());
            // Squared lengths are compared to avoid a square root; arrival means less than one
            // tick of travel remains, e.g. speed 2 with fixedDeltaTime 0.02 gives 0.04 units.
            if (Offset.sqrMagnitude < DistanceMovedThisFrame * DistanceMovedThisFrame)
            {
                // if we're close to the target, then switch target points and update speed
                _speed = _movementPoints[_nextPoint].Speed;
                if (_movementPoints[_nextPoint].Delay > 0)
                {
                    _movementDelay.reset(_movementPoints[_nextPoint].Delay);
                    _movementDelay.start();
                }
                _currentPoint = _nextPoint;
                // With points 0, 1 and 2, arriving at 2 with direction 1 gives 3, which is out of
                // range. Back_Forth then flips to -1 and targets 1, Loop targets 0, and Once stops
                // with the target unchanged.
                if (_nextPoint + _direction >= _movementPoints.Count || _nextPoint + _direction < 0)
                {
                    switch (movementBehavior)
                    {
                        case Behavior.Back_Forth:
                            _direction *= -1;
                            _nextPoint += _direction;
                            break;
                        case Behavior.Loop:
                            _nextPoint = 0;
                            break;
                        case Behavior.Once:
                            canMove = false;
                            break;
                    }
                }
                else _nextPoint += _direction;

                // move the platform to the current target point to avoid sub-pixel rounding errors
                transform.SetPosition2D(_movementPoints[_currentPoint].WorldPosition);
            }
            else
            {
                // otherwise just inch closer to the target
                Vector2 Dir = Offset.normalized;
                Vector2 DistToMove = Dir * DistanceMovedThisFrame;
                rigi.MovePosition(rigi.position + DistToMove);
            }
        }
    }
}
