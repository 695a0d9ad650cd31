/*
 * Brain whose empty UpdateActionDelay override prevents the base class's delay update from
 * running.
 */
using UnityEngine;

public class NPCIdleTrapBrain : NPCBrain{ 
    public projectile_shooter shooter;
    private const int SHOOT = 0;
    protected override void Awake()
    {
	    base.Awake();
    }

    protected override void UpdateActionDelay() {}
}
