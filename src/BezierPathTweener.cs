using System;
using UnityEngine;

/// <summary>
/// Moves a transform along one Bezier curve through its control points over a duration. The
/// easing applies to the distance travelled along the curve, and the tween ends on the last point.
/// The owner calls FixedUpdate.
/// </summary>
public class BezierPathTweener
{
    public event Action OnCompleteCallback;

    private Vector2[] _points = new Vector2[0];
    private Vector2[] _work = new Vector2[0];
    private float[] _lengths;
    private float _duration, _t, _sampleStep;
    private Transform _target;
    private bool _running;
    private Easing.EasingDelegate _ease;

    public void SetLength(int length)
    {
        _points = new Vector2[length];
        _work = new Vector2[length];
    }

    public void SetPoint(int i, float x, float y)
    {
        _points[i] = new Vector2(x, y);
    }

    /// <summary>
    /// sampleStep is the curve parameter step of the arc-length table; 0.01 measures the curve at
    /// 101 points.
    /// </summary>
    public void Begin(float duration, Transform target, Easing.Flow flow, Easing.Function function, float sampleStep)
    {
        _duration = duration;
        _target = target;
        _ease = Easing.GetFunction(function, flow);
        _t = 0f;

        int samples = Mathf.Max(1, Mathf.RoundToInt(1f / Mathf.Max(sampleStep, 0.001f)));
        _sampleStep = 1f / samples;
        _lengths = new float[samples + 1];
        Vector2 prev = evaluate(0f);
        for (int i = 1; i < _lengths.Length; i++)
        {
            Vector2 p = evaluate(i * _sampleStep);
            _lengths[i] = _lengths[i - 1] + Vector2.Distance(prev, p);
            prev = p;
        }

        _running = true;
        _target.SetPosition2D(_points[0]);
    }

    public void FixedUpdate()
    {
        if (!_running)
            return;

        _t += Time.fixedDeltaTime;
        if (_t >= _duration)
            Complete();
        else
            _target.SetPosition2D(evaluate(paramAtFraction(_ease(_t, 0f, 1f, _duration))));
    }

    /// <summary>
    /// Jumps to the last point and reports completion. Does nothing when no tween is running.
    /// </summary>
    public void Complete()
    {
        if (!_running)
            return;

        _running = false;
        _target.SetPosition2D(_points[_points.Length - 1]);
        if (OnCompleteCallback != null)
            OnCompleteCallback();
    }

    // De Casteljau: repeated lerps between neighbours collapse the points to the curve point at u.
    private Vector2 evaluate(float u)
    {
        Array.Copy(_points, _work, _points.Length);
        for (int k = _points.Length - 1; k > 0; k--)
            for (int i = 0; i < k; i++)
                _work[i] = Vector2.LerpUnclamped(_work[i], _work[i + 1], u);
        return _work[0];
    }

    // Finds the curve parameter at a fraction of the curve's length from the arc-length table.
    private float paramAtFraction(float fraction)
    {
        float total = _lengths[_lengths.Length - 1];
        float dist = Mathf.Clamp01(fraction) * total;
        int i = 1;
        while (i < _lengths.Length - 1 && _lengths[i] < dist)
            i++;
        float span = _lengths[i] - _lengths[i - 1];
        float local = span > 0f ? (dist - _lengths[i - 1]) / span : 0f;
        return Mathf.Min(1f, (i - 1 + local) * _sampleStep);
    }
}
