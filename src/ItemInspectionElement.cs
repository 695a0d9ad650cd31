/*
 * An inspection menu entry for one item type. It is listed only once save data is loaded and the
 * item has been found. When shown, it fills the item's icon and a quantity label for the current
 * world.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//customizes inspection menu for use as item inspection panel
public class ItemInspectionElement : InspectionMenuElement {
	public ItemType ItemType;

	public Image Image;
	public TMP_Text QuantityText;

	public override InspectionMenu.ElementInfo GetElementInfo() {
		return new InspectionMenu.ElementInfo(ItemType.name, ItemType.InventoryDescription );
	}

	//don't show on inventory panel if player doesn't have this item
	public override bool IsValid() {
		return SaveData.DataLoaded && SaveData.Inventory.Items.ContainsKey( ItemType.name ) && SaveData.Inventory.Items[ItemType.name].HasBeenFound;
	}

	public override void Show() {
		base.Show();

		// Unchecked indexing relies on IsValid having passed; a missing key throws here.
		SaveData.ItemStatsModel itemStats = SaveData.Inventory.Items[ItemType.name];

		Image.sprite = ItemType.HighResIcon;

		int currentQ = itemStats.GetQuantity( RoomLoadingManager.GetCurrentWorldName() );

		if ( ItemType.Infinite ) {
			// Infinite items show ∞ while any are held; otherwise the else branch concatenates to
			// "0/0".
			QuantityText.text = currentQ > 0 ? "∞" : "" + 0 + "/" + 0;
		} else {
			QuantityText.text = currentQ + "/" + SaveData.HeroStats.MaxQuantity[ItemType.MaxQuantityType];
		}
	}
}
