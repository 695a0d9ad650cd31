using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Predicts where a throw goes for the aim line. A pooled tracer item is thrown like the real
/// one, but time-scaled: velocity × k, gravity × k² and drag × k trace the same curve k times
/// faster, so traceFrames physics steps of flight take only durationFrames steps. It records one
/// point per step of the real flight until the item is about to hit something (thrownitem calls
/// Complete) or the frame budget runs out, hands the points to the thrower and returns to the pool.
/// </summary>
[RequireComponent(typeof(thrownitem))]
public class ThrowTracer : MonoBehaviour, IPausable
{
    private thrownitem _item;
    private float _baseDrag, _baseGravity;
    private readonly List<Vector2> _positions = new List<Vector2>();
    private Action<List<Vector2>, Vector2, float, Vector2, float> _done;
    private Vector2 _origin, _aimDirection, _prevPos;
    private float _aimLevel, _charge, _speedUp, _simSteps;
    private int _framesLeft, _traceSteps;
    private bool _running;

    private void Awake()
    {
        _item = GetComponent<thrownitem>();
        _baseDrag = _item.Rigidbody.drag;
        _baseGravity = _item.Rigidbody.gravityScale;
    }

    public void Throw(ItemType type, float charge, Vector2 aimDirection, float aimLevel, int durationFrames, int traceFrames, Vector3 origin, Action<List<Vector2>, Vector2, float, Vector2, float> done)
    {
        _done = done;
        _origin = origin;
        _aimDirection = aimDirection;
        _aimLevel = aimLevel;
        _charge = charge;
        _traceSteps = traceFrames;
        _framesLeft = Mathf.Max(1, durationFrames);
        _speedUp = Mathf.Max(1f, (float)traceFrames / _framesLeft);

        transform.position = origin;
        _item.Throw(type, charge, aimDirection);
        Rigidbody2D body = _item.Rigidbody;
        body.velocity *= _speedUp;
        body.gravityScale = _baseGravity * _speedUp * _speedUp;
        body.drag = _baseDrag * _speedUp;

        _positions.Clear();
        _positions.Add(origin);
        _prevPos = origin;
        _simSteps = 0f;
        _running = true;
    }

    private void FixedUpdate()
    {
        if (!_running)
            return;

        record();
        if (--_framesLeft <= 0)
            Complete();
    }

    public void Complete()
    {
        if (!_running)
            return;

        _running = false;
        record();
        _done(_positions, _origin, _aimLevel, _aimDirection, _charge);
        GetComponent<PooledObject>().Release();
    }

    // One step of the tracer covers _speedUp steps of the real throw, so the points in between are
    // filled in along the step's line.
    private void record()
    {
        Vector2 pos = transform.position;
        if (pos == _prevPos)
            return;

        float from = _simSteps;
        _simSteps += _speedUp;
        for (int s = Mathf.FloorToInt(from) + 1; s <= _simSteps + 0.001f && _positions.Count <= _traceSteps; s++)
            _positions.Add(Vector2.Lerp(_prevPos, pos, (s - from) / _speedUp));
        _prevPos = pos;
    }
}
