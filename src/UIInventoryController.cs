/*
 * Keeps inventory slot visuals in sync with two global events: a selection change redraws every
 * slot and may play a sound, and a quantity change passes the changed item to each slot.
 */
using UnityEngine;

public class UIInventoryController : MonoBehaviour
{
	public AudioSource AudioSource;

	public UIInventorySlot[] Slots;

	public GameObject SelectionHighlightObject;

	private void Awake()
	{
		GlobalEvents.Listen("ITEM_SELECT", this, selectionChanged);
		GlobalEvents.Listen("ITEM_AMT_CHNG", this, quantityChanged);
	}

	private void selectionChanged(EventNotifier.Event e)
	{
		InventorySelectionChangeEvent obj = e as InventorySelectionChangeEvent;
		// The |= keeps calling UpdateVisual on every slot, so flag ends true if any slot returned
		// true.
		bool flag = false;
		for (int i = 0; i < Slots.Length; i++)
		{
			flag |= Slots[i].UpdateVisual(obj.Selection, obj.Items);
		}
		if (flag)
		{
			// Volume is read just before each play, so a changed sound-effect setting applies at
			// once.
			AudioSource.volume = AudioSfxController.GetSfxVolume();
			AudioSource.Play();
		}
		// The highlight is active exactly when at least one slot reported true.
		if (SelectionHighlightObject != null)
		{
			SelectionHighlightObject.SetActive(flag);
		}
	}

	private void quantityChanged(EventNotifier.Event e)
	{
		InventoryQuantityChangeEvent obj = e as InventoryQuantityChangeEvent;
		for (int i = 0; i < Slots.Length; i++)
		{
			Slots[i].UpdateQuantity(obj.ChangedItem);
		}
	}
}
