using UnityEngine;

/// <summary>
/// Produces a smooth random shake offset from Perlin noise, fading out over the shake's duration,
/// and reports it every physics step through UpdateOffsetCallback (zero once the shake ends).
/// </summary>
public class PerlinShake : MonoBehaviour, IPausable
{
    public delegate void UpdateOffsetDelegate(Vector2 offset);

    public float Duration = 0.5f;
    public float Speed = 20f;
    public float Magnitude = 0.1f;

    public UpdateOffsetDelegate UpdateOffsetCallback;

    private float _t, _duration, _speed, _magnitude, _seed;
    private bool _shaking;

    public void PlayShake()
    {
        PlayShake(Duration, Speed, Magnitude);
    }

    public void PlayShake(float duration, float speed, float magnitude)
    {
        _duration = duration;
        _speed = speed;
        _magnitude = magnitude;
        _t = 0f;
        _seed = Random.Range(0f, 100f);
        _shaking = true;
    }

    private void FixedUpdate()
    {
        if (!_shaking)
            return;

        _t += Time.fixedDeltaTime;
        Vector2 offset = Vector2.zero;
        if (_t < _duration)
        {
            float n = _t * _speed;
            float fade = _magnitude * (1f - _t / _duration);
            offset.x = (Mathf.PerlinNoise(_seed, n) * 2f - 1f) * fade;
            offset.y = (Mathf.PerlinNoise(n, _seed) * 2f - 1f) * fade;
        }
        else
        {
            _shaking = false;
        }

        if (UpdateOffsetCallback != null)
            UpdateOffsetCallback(offset);
    }
}
