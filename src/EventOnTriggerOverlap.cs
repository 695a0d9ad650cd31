/*
 * Fires OnOverlapBegin when a collider on the chosen layers starts touching this object, and
 * OnOverlapEnd once no contact has been seen for ResetDelay. Every contact restarts a reset timer,
 * so continuous overlap keeps the end event from firing.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventOnTriggerOverlap : MonoBehaviour, IPausable
{
    public LayerMask CheckForLayers;
    public UnityEvent OnOverlapBegin;
    public UnityEvent OnOverlapEnd;
    public float ResetDelay = 0.1f;
    public Collider2D OverlapCollider;

    Timer _resetTimer;

    void OnTriggerEnter2D(Collider2D collider) => collide(collider);
    void OnTriggerStay2D(Collider2D collider) => collide(collider);
    void OnCollisionEnter2D(Collision2D collision) => collide(collision.collider);

    void collide(Collider2D collider)
    {
        if (!CheckForLayers.ContainsLayer(collider.gameObject.layer))
            return;

        // Unity still delivers collision messages to disabled behaviours, so this check is what
        // ignores contacts while disabled.
        if (!enabled)
            return;

        handleTiming();
    }

    void onReset() => OnOverlapEnd?.Invoke();

    void FixedUpdate()
    {
        _resetTimer?.update();
    }

    void handleTiming()
    {
        // Begin fires only when no countdown is active, so repeated stay calls within the delay do
        // not fire it again.
        if (_resetTimer == null || !_resetTimer.IsRunning)
            OnOverlapBegin?.Invoke();

        if (_resetTimer == null)
        {
            // The first contact creates the timer lazily instead of restarting it.
            _resetTimer = new Timer(ResetDelay, false, true, onReset);
        }
        else
        {
            _resetTimer.resetAndStart();
        }
    }
}
