using UnityEngine;

/// <summary>
/// Circles an object around OrbitCenter. Starting from wherever it is, the object spirals out (or
/// in) to the orbit radius at ApproachSpeed while it goes round once every CircleDuration seconds.
/// CirclePosition rises from 0 to 1 over one turn; Dir mirrors the circle in x, so -1 turns the
/// other way and position 0 sits on the left of the centre.
/// </summary>
public class ApproachOrbitAroundPoint : MonoBehaviour, IPausable
{
    public float Radius = 2f;
    public float CircleDuration = 2f;
    public float ApproachSpeed = 4f;

    public Transform OrbitCenter { get; set; }
    public int Dir { get; set; } = 1;
    public float CirclePosition { get; private set; }

    private float _currentRadius;
    private bool _running;

    public void SetRadius(float radius)
    {
        Radius = radius;
    }

    public void SetCircleDuration(float duration)
    {
        CircleDuration = duration;
    }

    /// <summary>
    /// Starts (or restarts) the orbit at the given circle position, keeping the current distance
    /// from the centre as the starting radius.
    /// </summary>
    public void Run(float startCirclePos)
    {
        CirclePosition = Mathf.Repeat(startCirclePos, 1f);
        _currentRadius = Vector2.Distance(transform.position, OrbitCenter.position);
        _running = true;
        place();
    }

    public void Stop()
    {
        _running = false;
    }

    private void FixedUpdate()
    {
        if (!_running || OrbitCenter == null)
            return;

        if (CircleDuration > 0f)
            CirclePosition = Mathf.Repeat(CirclePosition + Time.fixedDeltaTime / CircleDuration, 1f);
        _currentRadius = _currentRadius.Approach(Radius, ApproachSpeed * Time.fixedDeltaTime);
        place();
    }

    private void place()
    {
        float angle = CirclePosition * 2f * Mathf.PI;
        transform.SetPosition2D((Vector2)OrbitCenter.position + new Vector2(Dir * Mathf.Cos(angle), Mathf.Sin(angle)) * _currentRadius);
    }

    private void OnReturnToPool()
    {
        _running = false;
    }
}
