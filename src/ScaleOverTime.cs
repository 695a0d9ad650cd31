/*
 * After InitialDelay, eases the X and Y scale from InitialScale toward FinalScale over Duration
 * using frame time. It starts over when returned to a pool.
 */
using UnityEngine;

public class ScaleOverTime : MonoBehaviour, IPausable
{
    public float InitialDelay;
    public float Duration = 0.3f;
    public float InitialScale;
    public float FinalScale = 1.0f;
    public Easing.Flow EasingFlow;
    public Easing.Function EasingFunction;

    private Timer _delayTimer;
    private Easing.EasingDelegate _easingDelegate;
    private float _t;

    void Awake()
    {
        _delayTimer = new Timer(InitialDelay);
        _easingDelegate = Easing.GetFunction(EasingFunction, EasingFlow);
        transform.SetScaleXY(InitialScale);
    }

    /// <summary>
    /// Resets the delay, progress and scale so that a reused instance grows again from the
    /// beginning.
    /// </summary>
    void OnReturnToPool() {
        _delayTimer.resetAndStart();
        _t = 0;
        transform.SetScaleXY(InitialScale);
    }

    void Update()
    {
        _delayTimer.updateUnfixed();
        if (_delayTimer.Completed) {
            _t += Time.deltaTime;
            // The easing takes a start value and a change, so easing from 0 to 1 passes a change
            // of 1.
            transform.SetScaleXY(_easingDelegate(_t, InitialScale, FinalScale - InitialScale, Duration));
        }
    }
}
