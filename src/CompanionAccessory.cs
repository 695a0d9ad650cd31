/*
 * Wires a spawned accessory to its companion. Assigning its animator makes addAccessoryIfNecessary
 * treat the accessory as present; it also links the spring joint to the companion's attach body
 * and points any CompanionProjectileShooter at the fire point.
 */
using UnityEngine;

public class CompanionAccessory : MonoBehaviour {
    public Animator Animator;
    public SpringJoint2D SpringJoint;
    public Transform ProjectileFirePoint;

    private void Awake()
    {
        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostRoomTransition);
    }

    public void AttachToCompanion(Companion companion)
    {
        companion.AccessoryAnimator = Animator;
        if (SpringJoint != null)
        {
            SpringJoint.connectedBody = companion.AccessoryAttachPoint;
        }
        if(ProjectileFirePoint != null)
        {
            CompanionProjectileShooter cps = companion.GetComponent<CompanionProjectileShooter>();
            if (cps != null)
            {
                cps.ShootFromPosition = ProjectileFirePoint;
            }
        }
    }

    private void onPostRoomTransition(EventNotifier.Event e) {}
}
