/*
 * Drives one item slot of an inventory or HUD strip: it chooses which item to show, draws its icon
 * and a count or infinity mark, and dims the slot when deselected. UpdateVisual picks the item and
 * calls updateVisualWithItem, which records the shown item's type. UpdateQuantity then refreshes
 * the count only for that recorded type. HUDSetQuantity restyles the count by its value instead.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class UIInventorySlot : MonoBehaviour
{
    public Image Image;
    public Text QuantityText;
    public Image InfinityImage;
    /// <summary>
    /// Offset from the current selection in found items; its sign gives the walk direction and its
    /// magnitude how many found items to skip.
    /// </summary>
    public int RelativeSlot;
    public Toggle Toggle;
    public bool AlphaOutOnDeselect = true;

    Animator anim;

    /// <summary>
    /// Type of the item last drawn by updateVisualWithItem; UpdateQuantity matches against it.
    /// </summary>
    ItemType _itemType;

    // Use this for initialization
    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void Select()
    {
        // Turning the toggle on may fire OnSelected through the toggle's listeners, if wired.
        Toggle.isOn = true;
        if (anim != null)
        {
            anim.Play("ItemBlink");
        }
    }

    public void OnSelected(bool value)
    {
        // Slots with this off keep full opacity in both states.
        if (AlphaOutOnDeselect == false)
            return;
        if (value)
        {
            // Only alpha changes, 1 when selected and 0.35 otherwise; the RGB already set by other
            // methods is kept.
            Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, 1);
            if (QuantityText != null)
                QuantityText.color = new Color(QuantityText.color.r, QuantityText.color.g, QuantityText.color.b, 1);
            if (InfinityImage != null)
                InfinityImage.color = new Color(0f, 1, 0f, 1);
        }
        else
        {
            Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, 0.35f);
            if (QuantityText != null)
                QuantityText.color = new Color(QuantityText.color.r, QuantityText.color.g, QuantityText.color.b, 0.35f);
            if (InfinityImage != null)
                InfinityImage.color = new Color(0f, 1, 0f, 0.35f);
        }
    }

    public bool UpdateVisual(int currentSelection, ItemData[] items)
    {
        if (items.Length <= 1)
            Image.sprite = null;
        int realSlot = 0;
        bool isShown = false;
        int count = 0;
        // Mathf.Sign returns 1 for zero, so a RelativeSlot of 0 walks forward.
        int max = Mathf.RoundToInt(Mathf.Sign(RelativeSlot)); // if relativeSlot is negative, reverse
        // Walks from currentSelection until it leaves the array; a slot with no match stays empty.
        for (int i = 0; i + currentSelection >= 0 && i + currentSelection < items.Length;)
        {
            realSlot = i + currentSelection;
            if (items[realSlot].HasBeenFound)
            {
                count++;
                // Shows the (|RelativeSlot|+1)-th found item, counting the current one. Example:
                // all items found, currentSelection 3, RelativeSlot -1: index 3 gives count 1,
                // index 2 gives count 2 > 1, so index 2 is shown.
                if (count > Mathf.Abs(RelativeSlot))
                {
                    isShown = true;
                    break;
                }
            }
            i += max;
        }

        updateVisualWithItem(isShown ? items[realSlot] : null);
        
        return isShown;
    }

    public void UpdateQuantity(ItemData item)
    {
        // Skips items whose type differs from the one this slot currently shows.
        if (item.Type == _itemType)
        {
            if (QuantityText != null)
                QuantityText.text = "" + item.Quantity;
        }
    }

    public void HUDSetQuantity(ItemData item)
    {
        if (QuantityText != null)
        {
            // Resets the tint to white but keeps the alpha set by OnSelected.
            Image.color = new Color(1f, 1f, 1f, Image.color.a); // restore in case we greyed it out
            // "D2" pads to two digits, e.g. 7 becomes "07".
            QuantityText.text = item.Quantity.ToString("D2");
            if (item.Quantity == 0)
            {
                // An empty stock greys the icon and turns the count red.
                Image.color = new Color(0.35f, 0.35f, 0.35f, Image.color.a);
                QuantityText.color = new Color(1f, 0f, 0f, Image.color.a);
                if (item.Type.Infinite)
                {
                    if (InfinityImage != null)
                    {
                        // An infinite item at zero hides its infinity mark so the "00" count shows
                        // instead.
                        InfinityImage.enabled = false;
                        QuantityText.enabled = true;
                    }
                }
            }
            else
            {
                if (item.Type.Infinite && InfinityImage != null)
                {
                    InfinityImage.enabled = true;
                    QuantityText.enabled = false;
                    InfinityImage.color = new Color(0f, 1, 0f, InfinityImage.color.a);
                }
                else
                {
                    // The count turns green when it equals the hero's cap for this item's quantity
                    // category, and white otherwise.
                    if (item.Quantity == SaveData.HeroStats.MaxQuantity[item.Type.MaxQuantityType])
                    {
                        QuantityText.color = new Color(0f, 1f, 0f, Image.color.a);
                    }
                    else
                    {
                        QuantityText.color = new Color(1f, 1f, 1f, Image.color.a);
                    }
                }
            }
        }
    }

    void updateVisualWithItem(ItemData item)
    {
        if (item != null)
        {
            Image.enabled = true;
            _itemType = item.Type;
            Image.sprite = _itemType.UISprite;
            if (QuantityText != null)
            {
                if (!item.Type.Infinite)
                {
                    QuantityText.enabled = true;
                    QuantityText.text = "" + item.Quantity;
                    if (InfinityImage != null)
                    {
                        InfinityImage.enabled = false;
                    }
                }
                else
                {
                    // An infinite item with stock shows the infinity image, or the "∞" character
                    // if the slot has no such image.
                    if (item.Quantity > 0)
                    {
                        if (InfinityImage == null)
                        {
                            QuantityText.enabled = true;
                            QuantityText.text = "∞";
                        }
                        else
                        {
                            InfinityImage.enabled = true;
                            QuantityText.enabled = false;
                        }
                    }
                    else
                    {
                        QuantityText.enabled = true;
                        if (InfinityImage != null)
                        {
                            InfinityImage.enabled = false;
                        }
                    }
                }
            }
        }
        else
        {
            // No item: the icon, count and infinity mark are all hidden.
            Image.sprite = null;
            Image.enabled = false;
            if (QuantityText != null)
            {
                QuantityText.enabled = false;
            }
            if (InfinityImage != null)
            {
                InfinityImage.enabled = false;
            }
        }
    }
}
