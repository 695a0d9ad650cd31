/*
 * Retunes one ogre minion's throws while the boss spins. Awake saves the NPCOgreBrain's throw
 * velocities and cooldown ranges and subscribes to the spin start and end events. On spin start,
 * if the minion is horizontally near enough to the boss, the horizontal throw velocity grows
 * linearly with that distance and both cooldown ranges are replaced. Spin end restores all saved
 * values. Both handlers reset the brain's throw cooldown.
 */
using UnityEngine;

public class OgreMinionToggleThrowAim : MonoBehaviour
{
    public Vector2 BaseVelocity;
    public Vector2 VelocityIncreaseByDistance;
    public float MaxDistanceToApply = 8.0f;

    public Vector2 CooldownRangeDuringSpin;

    private NPCOgreBrain _brain;

    private Vector2 _initialHorizV;
    private Vector2 _initialVertV;
    private Vector2 _initialCooldown;
    private Vector2 _initialLongCooldown;
    private void Awake()
    {
        _brain = GetComponent<NPCOgreBrain>();
        _initialHorizV = _brain.ThrowVelocityHorizontal;
        _initialVertV = _brain.ThrowVelocityVertical;
        _initialCooldown = _brain.ThrowCooldownRange;
        _initialLongCooldown = _brain.LongThrowCooldownRange;
        GlobalEvents.Listen("OGRE_SPIN_START", this, onSpinStarted);
        GlobalEvents.Listen("OGRE_SPIN_END", this, onSpinFinished);
    }

    private void onSpinStarted(EventNotifier.Event e)
    {
        OgreBossBrain.SpinStartedEvent sse = e as OgreBossBrain.SpinStartedEvent;
        float distX = Mathf.Abs(sse.BossPosition.position.x - transform.position.x);
        // Only horizontal distance counts, and a minion at or beyond MaxDistanceToApply keeps its
        // normal throw.
        if (distX < MaxDistanceToApply)
        {
            // Example: BaseVelocity (2, 5), VelocityIncreaseByDistance (0.5, 0.25) and distX 4
            // give (4, 6).
            float x = BaseVelocity.x + (VelocityIncreaseByDistance.x * distX);
            float y = BaseVelocity.y + (VelocityIncreaseByDistance.y * distX);
            // Only the horizontal throw velocity is replaced. The vertical one keeps its value
            // during the spin.
            _brain.ThrowVelocityHorizontal = new Vector2(x, y);
            _brain.ThrowCooldownRange = CooldownRangeDuringSpin;
            _brain.LongThrowCooldownRange = CooldownRangeDuringSpin;
            _brain.ResetThrowCooldown();
        }
    }

    private void onSpinFinished(EventNotifier.Event e)
    {
        // Restores run on every spin end, also for minions that were out of range, which simply
        // rewrites the values they already had.
        _brain.ThrowVelocityHorizontal = _initialHorizV;
        _brain.ThrowVelocityVertical = _initialVertV;
        _brain.ThrowCooldownRange = _initialCooldown;
        _brain.LongThrowCooldownRange = _initialLongCooldown;
        _brain.ResetThrowCooldown();
    }
}
