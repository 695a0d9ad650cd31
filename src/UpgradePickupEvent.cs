/*
 * Event named upgrade_pickup that carries the type of upgrade that was picked up.
 */
using UnityEngine;

public class UpgradePickupEvent : EventNotifier.Event
{
    public const string NAME = "upgrade_pickup";
    public UpgradeType UpgradeType;
    
    public UpgradePickupEvent(UpgradeType upgradeType)
    {
        Name = NAME;
        UpgradeType = upgradeType;
    }
}
