using UnityEngine;

/// <summary>
/// The point a ghost follows. While Wandering it drifts between random spots around its starting
/// local position; during an attack it runs a timed path (a short hover back for shots, a straight
/// dash for charges) that the ghost copies exactly.
/// </summary>
public class GhostAnchor : MonoBehaviour, IPausable
{
    public Vector2 WanderRange = new Vector2(3f, 1.5f);
    public float WanderSpeed = 2f;
    public Vector2 ShotPathOffset = new Vector2(-1f, 0.5f);
    public float ChargeDistance = 8f;
    public Easing.Flow PathFlow = Easing.Flow.InOut;
    public Easing.Function PathFunction = Easing.Function.Sine;

    public bool Wandering { get; set; }
    public bool CanWanderYOffset { get; set; } = true;
    public float SpeedMult { get; set; } = 1f;
    public int TravelDirection { get; private set; } = 1;

    private Vector2 _origin;
    private Vector2 _wanderTarget;
    private Vector2 _pathStart, _pathEnd;
    private float _pathT, _pathDuration;
    private bool _onPath;
    private Easing.EasingDelegate _ease;

    private void Awake()
    {
        _origin = transform.localPosition;
        _wanderTarget = _origin;
        _ease = Easing.GetFunction(PathFunction, PathFlow);
    }

    public void ResetAnchor()
    {
        CancelPath();
        Wandering = false;
        transform.SetLocalPosition2D(_origin);
        _wanderTarget = _origin;
    }

    public void CancelPath()
    {
        _onPath = false;
    }

    /// <summary>
    /// Hovers back from the facing direction (dir) by ShotPathOffset while the ghost shoots.
    /// </summary>
    public void StartShotPath(float duration, int dir)
    {
        startPath(duration, new Vector2(ShotPathOffset.x * dir, ShotPathOffset.y));
    }

    /// <summary>
    /// Dashes ChargeDistance in dir.
    /// </summary>
    public void StartChargePath(float duration, int dir)
    {
        startPath(duration, new Vector2(ChargeDistance * dir, 0f));
    }

    private void startPath(float duration, Vector2 offset)
    {
        _pathStart = transform.position;
        _pathEnd = _pathStart + offset;
        _pathT = 0f;
        _pathDuration = Mathf.Max(duration, 0.0001f);
        _onPath = true;
        setTravelDirection(offset.x);
    }

    private void FixedUpdate()
    {
        if (_onPath)
        {
            _pathT = Mathf.Min(_pathT + Time.fixedDeltaTime, _pathDuration);
            transform.SetPosition2D(_pathStart.EaseTowards(_pathEnd, _pathT, _pathDuration, _ease));
            _onPath = _pathT < _pathDuration;
        }
        else if (Wandering)
        {
            Vector2 pos = transform.localPosition;
            if (Vector2.Distance(pos, _wanderTarget) < 0.01f || (!CanWanderYOffset && _wanderTarget.y != _origin.y))
                pickWanderTarget();

            setTravelDirection(_wanderTarget.x - pos.x);
            transform.SetLocalPosition2D(Vector2.MoveTowards(pos, _wanderTarget, WanderSpeed * SpeedMult * Time.fixedDeltaTime));
        }
    }

    private void pickWanderTarget()
    {
        _wanderTarget.x = _origin.x + Random.Range(-WanderRange.x, WanderRange.x);
        _wanderTarget.y = _origin.y + (CanWanderYOffset ? Random.Range(-WanderRange.y, WanderRange.y) : 0f);
    }

    private void setTravelDirection(float dx)
    {
        if (dx != 0f)
            TravelDirection = dx > 0f ? 1 : -1;
    }
}
