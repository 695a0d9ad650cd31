/*
 * Loops the object along WanderPath, wrapping elapsed time back to the start once it passes the
 * path's total duration.
 */
using UnityEngine;

public class CarnivPlantHoverAnchor : MonoBehaviour, IPausable {
    public PathObject WanderPath;

    float _t, _d;
    void Start() {
        _d = WanderPath.TotalDuration;
    }

    void FixedUpdate() {
        _t += Time.deltaTime;
        if (_t > _d) _t -= _d;

        transform.SetPosition2D(WanderPath.GetPositionAtTime(_t, 1f, 1));
    }
}
