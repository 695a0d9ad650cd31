/*
 * Event raised when an item is picked up for the first time.
 */
using UnityEngine;

public class FirstItemPickupEvent : EventNotifier.Event
{
    public const string NAME = "FIRST_PICKUP";

    public ItemData PickedUpItem;

    public FirstItemPickupEvent(ItemData pickedUpItem)
    {
        Name = NAME;
        PickedUpItem = pickedUpItem;
    }
}
