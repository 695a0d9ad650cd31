using UnityEngine;

/// <summary>
/// Moves a platform's visual around its resting local position: a shake jitters it for a while
/// (something is about to burst out), a bump pops it up once (something hit it from below).
/// </summary>
public class ShakeyPlatformVisualizer : MonoBehaviour, IPausable
{
    public float ShakeDuration = 1f;
    public float ShakeMagnitude = 0.05f;
    public float BumpDuration = 0.25f;
    public float BumpHeight = 0.3f;

    private Vector2 _restPos;
    private float _shakeT, _bumpT;

    private void Awake()
    {
        _restPos = transform.localPosition;
    }

    public void StartShake()
    {
        _shakeT = ShakeDuration;
    }

    public void StartBump()
    {
        _bumpT = BumpDuration;
    }

    private void FixedUpdate()
    {
        if (_shakeT <= 0f && _bumpT <= 0f)
            return;

        _shakeT -= Time.fixedDeltaTime;
        _bumpT -= Time.fixedDeltaTime;

        Vector2 offset = Vector2.zero;
        if (_shakeT > 0f)
            offset += new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * ShakeMagnitude;
        if (_bumpT > 0f)
            offset.y += Mathf.Sin(Mathf.PI * (1f - _bumpT / BumpDuration)) * BumpHeight;
        transform.SetLocalPosition2D(_restPos + offset);
    }
}
