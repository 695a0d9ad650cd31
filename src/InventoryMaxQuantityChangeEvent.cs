/*
 * Event carrying an item type whose maximum carry quantity has changed.
 */
using UnityEngine;

public class InventoryMaxQuantityChangeEvent : EventNotifier.Event
{
    public const string NAME = "ITEM_MAX_AMT_CHNG";

    public ItemType ChangedItem;

    public InventoryMaxQuantityChangeEvent(ItemType changedItem)
    {
        Name = NAME;
        ChangedItem = changedItem;
    }
}
