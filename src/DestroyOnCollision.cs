/*
 * Releases this pooled object after a delay once a trigger on one of the chosen layers touches it,
 * or once BeginDestruction is called from outside. The optional animation plays when the countdown
 * starts.
 */
using UnityEngine;

public class DestroyOnCollision : MonoBehaviour
{
    public bool TriggerExternallyOnly;
    public LayerMask LayersToTrigger;
    public float Delay = 0.2f;
    public bool DestroyDirectly = true;

    public string AnimToPlay;
    public Animator Animator;

    Timer _destructionTimer;

    void Awake() => _destructionTimer = new Timer(Delay, false, false, onDestruction);

    void FixedUpdate() => _destructionTimer.update();

    void OnTriggerEnter2D(Collider2D target)
    {
        // Stay calls land here too, but a countdown that is already running is not restarted, so
        // the delay counts from the first contact.
        if (!TriggerExternallyOnly && !_destructionTimer.IsRunning)
        {
            if (LayersToTrigger.ContainsLayer(target.gameObject.layer))
                BeginDestruction();
        }
    }
    void OnTriggerStay2D(Collider2D target) => OnTriggerEnter2D(target);

    public void BeginDestruction()
    {
        // Unlike the trigger path, an external call always restarts the countdown.
        _destructionTimer.resetAndStart();
        if (!AnimToPlay.IsEmpty())
            Animator.Play(AnimToPlay);
    }

    void onDestruction()
    {
        if (DestroyDirectly)
            this.PooledRelease();
    }

    void OnReturnToPool()
    {
        // Resetting and pausing keeps a reused instance from carrying over a pending countdown.
        _destructionTimer.reset();
        _destructionTimer.Paused = true;
    }
}
