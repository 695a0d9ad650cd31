/*
 * Builds the player's item list from ItemTypeCollection, links each entry to its persisted
 * SaveData stats model (creating one when none was saved), and maps each type name to its array
 * index. The current selection lives in the save model, so it persists along with the quantities.
 * Selection and quantity changes are broadcast through GlobalEvents using two event objects that
 * are reused for every send. Initialize must run before any other member is used, because the
 * arrays, the dictionary and the model are only assigned there.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryController : MonoBehaviour
{
    public ItemTypeCollection ItemTypeCollection;

    /// <summary>
    /// Invoked with the item's pickup sprite when an item is found for the first time and a popup
    /// was requested.
    /// </summary>
    public delegate void FirstItemPickupDelegate(Sprite itemSprite);
    public FirstItemPickupDelegate FirstItemPickupCallback;

    /// <summary>
    /// Indexed in the same order as ItemTypeCollection.ItemTypes, and _itemDict maps a type name to
    /// that index.
    /// </summary>
    private ItemData[] _items;
    private Dictionary<string, int> _itemDict;
    /// <summary>
    /// The same event instances are mutated and resent on every change, so a listener that keeps a
    /// reference will see the later values.
    /// </summary>
    private InventorySelectionChangeEvent _selectionEvent;
    private InventoryQuantityChangeEvent _quantityEvent;

    private SaveData.InventoryModel _inventoryModel;

    public ItemData SelectedItem { get { return _items[CurrentSelection]; } }
    public int CurrentSelection { get { return _inventoryModel.CurrentSelection; } private set { _inventoryModel.CurrentSelection = value; } }

    public void Initialize()
    {
        _items = new ItemData[ItemTypeCollection.ItemTypes.Length];
        _itemDict = new Dictionary<string, int>();
        _inventoryModel = SaveData.Inventory;

        for (int i = 0; i < ItemTypeCollection.ItemTypes.Length; i++)
        {
            ItemType type = ItemTypeCollection.ItemTypes[i];
            SaveData.ItemStatsModel itemModel = null;
            // A saved model is reused; otherwise a fresh one is added to the save data so that
            // later saves include it.
            if (_inventoryModel.Items.ContainsKey(type.name))
            {
                itemModel = _inventoryModel.Items[type.name];
            }
            else
            {
                itemModel = new SaveData.ItemStatsModel(type);
                _inventoryModel.Items.Add(type.name, itemModel);
            }
           
            _items[i] = new ItemData(type, itemModel);
            _itemDict[ItemTypeCollection.ItemTypes[i].name] = i;
        }
        _selectionEvent = new InventorySelectionChangeEvent(0, _items);
        _quantityEvent = new InventoryQuantityChangeEvent(null, 0);

        GlobalEvents.Listen("TUTORIAL_NEXT_ITEM", this, onTutorialNextItem);
    }
    
    /// <summary>
    /// The index is clamped to the array bounds, so with 7 items, 9 becomes 6 and -1 becomes 0;
    /// whether the item has been found is not checked here.
    /// </summary>
    public void SelectItem(int index, bool forceUpdate = false)
    {
        index = Mathf.Clamp(index, 0, _items.Length - 1);
        // forceUpdate resends the event even when the index is unchanged.
        if (index != CurrentSelection || forceUpdate)
        {
            CurrentSelection = index;
            _selectionEvent.Selection = CurrentSelection;
            SaveData.HeroStats.SelectedBerry = CurrentSelection;
            GlobalEvents.SendEvent(_selectionEvent, true);
        }
    }

    public void SelectPreviousItem()
    {
        // Walks downward to the nearest found item; if none is found the selection stays as it is.
        for (int i = CurrentSelection - 1; i >= 0; i--)
        {
            if (_items[i].HasBeenFound)
            {
                SelectItem(i);
                break;
            }
        }
    }

    public void SelectNextItem()
    {
        for (int i = CurrentSelection + 1; i < _items.Length; i++)
        {
            if (_items[i].HasBeenFound)
            {
                SelectItem(i);
                break;
            }
        }
    }

    public void ConsumeItem()
    {
        // Infinite items are never decremented and raise no quantity event.
        if (!SelectedItem.Type.Infinite)
        {
            SelectedItem.Quantity = SelectedItem.Quantity - 1;
            _quantityEvent.ChangedItem = SelectedItem;
            _quantityEvent.ChangedIndex = CurrentSelection;
            GlobalEvents.SendEvent(_quantityEvent, false);
        }
    }

    public void AcquireItem(string acquiredItemName, int amount = 1, bool displayPopup = true)
    {
        // An unknown name throws from the dictionary indexer, as it does in the lookup methods
        // below.
        int changedIndex = _itemDict[acquiredItemName];
        ItemData changedItem = _items[changedIndex];
        // Capped by the hero's maximum for the item's carry category, e.g. max 10, held 8, amount
        // 5 gives min(10, 13) = 10.
        changedItem.Quantity = Mathf.Min(GlobalStats.globstats.HeroStats.MaxQuantity[changedItem.Type.MaxQuantityType], changedItem.Quantity + amount);
        _quantityEvent.ChangedItem = changedItem;
        _quantityEvent.ChangedIndex = changedIndex;
        GlobalEvents.SendEvent(_quantityEvent, false);

        if (!changedItem.HasBeenFound)
        {
            // The scan runs before HasBeenFound is set, so firstItem is true only when no item at
            // all had been found yet.
            bool firstItem = true;
            for (int i = 0; i < _items.Length; i++)
            {
                if (_items[i].HasBeenFound)
                {
                    firstItem = false;
                    break;
                }
            }
            changedItem.HasBeenFound = true;

            if (firstItem)
            {
                // Forced so that the event fires even when changedIndex already equals the current
                // selection, such as the initial 0.
                SelectItem(changedIndex, true);
            }

            // With displayPopup false the item is still marked as found, but neither the event nor
            // the callback fires.
            if (displayPopup)
            {
                GlobalEvents.SendEvent(new FirstItemPickupEvent(changedItem), false);
                if (FirstItemPickupCallback != null)
                {
                    FirstItemPickupCallback(changedItem.Type.PickupSprite);
                }
            }
        }

        // Checked on every acquisition once a stone-category quantity reaches 30, and unlocked
        // only if not yet unlocked.
        if (changedItem.Type.MaxQuantityType == ItemType.CarryCategory.Stone && changedItem.Quantity >= 30 && !AchievementManager.CheckAchievementUnlocked("INVENTORY_STONES_30"))
        {
            AchievementManager.UnlockAchievement("INVENTORY_STONES_30");
        }
    }

    public int GetQuantity(string itemName)
    {
        return _items[_itemDict[itemName]].Quantity;
    }

    public bool DiscoveredItem(string itemName)
    {
        return _items[_itemDict[itemName]].HasBeenFound;
    }

    public ItemData GetItemData(string itemName)
    {
        return _items[_itemDict[itemName]];
    }

    /// <summary>
    /// True while the quantity is below the cap for the item's carry category.
    /// </summary>
    public bool CanPickup(string itemName)
    {
        ItemData data = _items[_itemDict[itemName]];
        return data.Quantity < GlobalStats.globstats.HeroStats.MaxQuantity[data.Type.MaxQuantityType];
    }

    /// <summary>
    /// Listener for the tutorial event, which advances to the next found item.
    /// </summary>
    private void onTutorialNextItem(EventNotifier.Event e)
    {
        SelectNextItem();
    }
}
