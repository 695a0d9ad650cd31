/*
 * Interactable that starts its companion following once, usable only before a hire, with no
 * current companion, and with one assigned.
 */
using UnityEngine;

public class CompanionHireSpot : Interactable {
    public Companion Companion;

    private bool _wasHired;

    public override bool CanInteract()
    {
        return !_wasHired && PlayerReference.CurrentCompanionCount == 0 && Companion != null && base.CanInteract();
    }

    public override void OnInteract()
    {
        _wasHired = true;
        Companion.BeginFollowing();
    }

    public override void OnEnterNearby() { }
    public override void OnExitNearby() { }
}
