/*
 * Event carrying the new selection index and the full item array it indexes into.
 */
using UnityEngine;

public class InventorySelectionChangeEvent : EventNotifier.Event
{
    public const string NAME = "ITEM_SELECT";

    public int Selection;
    public ItemData[] Items;

    public InventorySelectionChangeEvent(int selection, ItemData[] items)
    {
        Name = NAME;
        Selection = selection;
        Items = items;
    }
}
