/*
 * Event carrying an item whose quantity changed, along with its index in the inventory array.
 */
using UnityEngine;

public class InventoryQuantityChangeEvent : EventNotifier.Event
{
    public const string NAME = "ITEM_AMT_CHNG";

    public ItemData ChangedItem;
    public int ChangedIndex;

    public InventoryQuantityChangeEvent(ItemData changedItem, int itemIndex)
    {
        Name = NAME;
        ChangedItem = changedItem;
        ChangedIndex = itemIndex;
    }
}
