/*
 * Shows a four-slot radial item picker over gameplay, slowing time to a stop while it is open and
 * closing once the player lets go. Start fills the slots from the player's inventory, subscribes
 * to inventory and pause events, and blocks the player's own item selection. Update eases the time
 * scale down, maps the held direction to a slot and drives the pop-off timer. OnPopOff restores
 * time and item selection and pops the screen. InitItemCounts, Update, SelectItem and
 * GetDisplayIndex all use the same slot indices 0 to 3.
 */
using UnityEngine;

public class ChooseItemScreen : ScreenState
{
	public UIInventorySlot[] InventoryDisplayItems;

	public float CloseDelay = 0.2f;

	public bool NavigateWithMovementInputs = true;

	/// <summary>
	/// These constants pair up: slot 0 is reached by Up, 1 by Right, 2 by Down and 3 by Left,
	/// matching the switch in Update.
	/// </summary>
	private const int STONE = 0;

	private const int UP = 0;

	private const int BAIT = 1;

	private const int RIGHT = 1;

	private const int STICKY = 2;

	private const int DOWN = 2;

	private const int STINKY = 3;

	private const int LEFT = 3;

	private bool canClose;

	/// <summary>
	/// -1 means nothing has been chosen through this screen yet; Update uses it to choose the axis
	/// weight and to skip repeat selections.
	/// </summary>
	private int _prevSelected = -1;

	/// <summary>
	/// Fires OnPopOff; Update advances it only while closing is allowed and resets it on every
	/// other frame, so it fires only after a release that lasts its full duration.
	/// </summary>
	public Timer _popOffTimer;

	/// <summary>
	/// Counts scaled seconds since opening, so it grows more slowly as the time scale falls.
	/// </summary>
	private float t;

	private void Start()
	{
		InitItemCounts();
		GlobalEvents.Listen("ITEM_AMT_CHNG", this, quantityChanged);
		GlobalEvents.Listen("ITEM_MAX_AMT_CHNG", this, maxQuantityChanged);
		GlobalEvents.Listen("PAUSE", this, onPause);
		if (PlayerReference.IsAlive)
		{
			PlayerReference.PlayerScript.controller.IgnoreItemSelect();
		}
		// The duration is 0 in movement-input mode and CloseDelay, e.g. 0.2 seconds, when the
		// secondary stick is used.
		_popOffTimer = new Timer(NavigateWithMovementInputs ? 0f : CloseDelay, loops: false, startsImmediately: true, OnPopOff);
	}

	/// <summary>
	/// Each slot is shown only if its item has been found, and its quantity is written. In
	/// movement-input mode the slot whose ItemData is the same reference as the inventory's current
	/// selection is also highlighted.
	/// </summary>
	private void InitItemCounts()
	{
		ItemData selectedItem = null;
		// With secondary-stick navigation selectedItem stays null, and each itemData has already
		// been dereferenced by then, so no slot is preselected.
		if (NavigateWithMovementInputs)
		{
			selectedItem = PlayerReference.PlayerScript.Inventory.SelectedItem;
		}
		ItemData itemData = PlayerReference.PlayerScript.Inventory.GetItemData("Stone");
		InventoryDisplayItems[0].gameObject.SetActive(itemData.HasBeenFound);
		InventoryDisplayItems[0].HUDSetQuantity(itemData);
		if (itemData == selectedItem)
		{
			SelectItem(0);
		}
		itemData = PlayerReference.PlayerScript.Inventory.GetItemData("Light Berry");
		InventoryDisplayItems[1].gameObject.SetActive(itemData.HasBeenFound);
		InventoryDisplayItems[1].HUDSetQuantity(itemData);
		if (itemData == selectedItem)
		{
			SelectItem(1);
		}
		itemData = PlayerReference.PlayerScript.Inventory.GetItemData("Sticky Fruit");
		InventoryDisplayItems[2].gameObject.SetActive(itemData.HasBeenFound);
		InventoryDisplayItems[2].HUDSetQuantity(itemData);
		if (itemData == selectedItem)
		{
			SelectItem(2);
		}
		itemData = PlayerReference.PlayerScript.Inventory.GetItemData("Pungent Fruit");
		InventoryDisplayItems[3].gameObject.SetActive(itemData.HasBeenFound);
		InventoryDisplayItems[3].HUDSetQuantity(itemData);
		if (itemData == selectedItem)
		{
			SelectItem(3);
		}
	}

	private void OnDestroy()
	{
		// Restores normal time even when the screen is destroyed without OnPopOff, since Update
		// may have left timeScale at 0.
		GlobalEvents.RemoveAllListenersForOwner(this);
		Time.timeScale = 1f;
	}

	private void Update()
	{
		// Eases time down only while it is still running. Once t passes 0.5, the scale is pinned
		// at 0 and this block stops running.
		if (Time.timeScale > 0f)
		{
			t += Time.deltaTime;
			if (t > 0.5f)
			{
				Time.timeScale = 0f;
			}
			else
			{
				Time.timeScale = Easing.QuadEaseIn(t, 1f, -1f, 0.2f);
			}
		}
		int selected = -1;
		InputHelper.DirectionWeight dirWeight = InputHelper.DirectionWeight.None;
		if (_prevSelected >= 0)
		{
			// A previous slot of 1 or 3 (right or left) gives Horizontal weighting, 0 or 2 (up or
			// down) gives Vertical, and no previous slot gives None.
			dirWeight = ((_prevSelected != 0 && _prevSelected != 2) ? InputHelper.DirectionWeight.Horizontal : InputHelper.DirectionWeight.Vertical);
		}
		// Reads the movement stick when NavigateWithMovementInputs is set and the secondary stick
		// otherwise, passing 0.2 for both numeric arguments.
		InputHelper.Direction direction = ((!NavigateWithMovementInputs) ? InputHelper.GetSecondaryAxisDirection(dirWeight, 0.2f, 0.2f) : InputHelper.GetMovementAxisDirection(dirWeight, 0.2f, 0.2f));
		switch (direction)
		{
		case InputHelper.Direction.Left:
			selected = 3;
			break;
		case InputHelper.Direction.Up:
			selected = 0;
			break;
		case InputHelper.Direction.Right:
			selected = 1;
			break;
		case InputHelper.Direction.Down:
			selected = 2;
			break;
		case InputHelper.Direction.None:
			break;
		}
		// Closing starts only after OnOpenAnimDone. In movement-input mode the trigger is letting
		// go of the item wheel button; in stick mode it is the stick resting at neutral.
		if (canClose && (NavigateWithMovementInputs ? (!InputHelper.ItemWheelHeld) : (selected < 0)))
		{
			// updateUnscaled keeps the timer counting while timeScale is 0, and returning here
			// leaves the selection unchanged during the release.
			_popOffTimer.updateUnscaled();
			return;
		}
		// Any held input restarts the delay, so brief neutral moments between directions do not
		// close the wheel.
		_popOffTimer.resetAndStart();
		// Only a new, non-neutral direction selects a slot. Holding the same direction does
		// nothing, and releasing keeps the last slot.
		if (selected != _prevSelected && selected != -1)
		{
			_prevSelected = selected;
			SelectItem(selected);
		}
	}

	private void SelectItem(int index)
	{
		// Slots that are hidden because their item has not been found are ignored here.
		if (index != -1 && InventoryDisplayItems[index].gameObject.activeInHierarchy)
		{
			// The slot index is passed unchanged to the inventory as its item index.
			PlayerReference.PlayerScript.Inventory.SelectItem(index);
			InventoryDisplayItems[index].Select();
		}
	}

	private void onPause(EventNotifier.Event e)
	{
		// Pausing closes the wheel at once, restoring time and item selection before the screen
		// pops.
		OnPopOff();
	}

	private void OnPopOff()
	{
		// Undoes Start: restores the time scale and re-enables the controller's item selection,
		// which is skipped when the player is not alive.
		Time.timeScale = 1f;
		if (PlayerReference.IsAlive)
		{
			PlayerReference.PlayerScript.controller.AllowItemSelect();
		}
		PopScreen();
	}

	/// <summary>
	/// Sets the flag that lets Update begin the close countdown, so a release during the opening
	/// animation does not close the screen.
	/// </summary>
	private void OnOpenAnimDone()
	{
		canClose = true;
	}

	private void OnCloseAnimDone()
	{
	}

	private void quantityChanged(EventNotifier.Event e)
	{
		InventoryQuantityChangeEvent inventoryQuantityChangeEvent = e as InventoryQuantityChangeEvent;
		int displayIndex = GetDisplayIndex(inventoryQuantityChangeEvent.ChangedItem.Type);
		// Items outside the four shown names map to -1 and are ignored.
		if (displayIndex >= 0 && displayIndex < InventoryDisplayItems.Length)
		{
			// An item gained while the wheel is open makes its hidden slot appear and calls the
			// slot's Select, without calling the inventory's SelectItem.
			if (!InventoryDisplayItems[displayIndex].gameObject.activeInHierarchy)
			{
				InventoryDisplayItems[displayIndex].gameObject.SetActive(value: true);
				InventoryDisplayItems[displayIndex].Select();
			}
			InventoryDisplayItems[displayIndex].HUDSetQuantity(inventoryQuantityChangeEvent.ChangedItem);
		}
	}

	private void maxQuantityChanged(EventNotifier.Event e)
	{
		InventoryMaxQuantityChangeEvent inventoryMaxQuantityChangeEvent = e as InventoryMaxQuantityChangeEvent;
		// This event carries an ItemType, so the current ItemData is fetched again by its name
		// before the slot is refreshed.
		int displayIndex = GetDisplayIndex(inventoryMaxQuantityChangeEvent.ChangedItem);
		if (displayIndex >= 0 && displayIndex < InventoryDisplayItems.Length)
		{
			InventoryDisplayItems[displayIndex].HUDSetQuantity(PlayerReference.PlayerScript.Inventory.GetItemData(inventoryMaxQuantityChangeEvent.ChangedItem.name));
		}
	}

	/// <summary>
	/// Name-to-slot table in the same order as InitItemCounts; any other name gives -1.
	/// </summary>
	private int GetDisplayIndex(ItemType type)
	{
		return type.name switch
		{
			"Stone" => 0, 
			"Light Berry" => 1, 
			"Sticky Fruit" => 2, 
			"Pungent Fruit" => 3, 
			_ => -1, 
		};
	}
}
