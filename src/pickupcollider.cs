/*
 * Collector side of loot pickup. Pickup items call AttemptPickup, which applies gold, healing,
 * inventory items and upgrades to the global hero state. After each pickup, a short recovery time
 * refuses further pickups until FixedUpdate counts it down.
 */
using UnityEngine;

public class pickupcollider : MonoBehaviour
{
    public const string PICKUP_COLLIDER_TAG = "pickupcollider";

    public InventoryController Inventory;

    private const float PICKUP_RECOVERY_TIME = 0.02f;
    private float _pickupRecoveryTimer = 0;

    public bool AttemptPickup(pickup item)
    {
        if (_pickupRecoveryTimer <= 0)
        {
            // Items that grant an inventory item are refused when the inventory cannot take it.
            // Other items are always taken once recovery is over.
            if (item.ItemGain != null)
            {
                if (Inventory.CanPickup(item.ItemGain.name))
                {
                    doPickup(item);
                    return true;
                }
                return false;
            }
            else
            {
                doPickup(item);
                return true;
            }
        }
        return false;
    }

    private void FixedUpdate()
    {
        if (_pickupRecoveryTimer > 0)
        {
            _pickupRecoveryTimer -= Time.fixedDeltaTime;
        }
    }

    private void doPickup(pickup item)
    {
        GlobalStats.ChangeGold(item.value);
        var stats = GlobalStats.globstats.HeroStats;
        int healthGain = item.healthgain;
        // Heart items add part of the hero's Defense on top of healthgain: half of it for a half
        // heart and all of it for a full heart. For example, Defense 4 adds 2 or 4.
        if (item.half_heart)
        {
            healthGain += stats.Defense / 2;
        }
        else if (item.full_heart)
        {
            healthGain += stats.Defense;
        }
        // The double-heal assist doubles the total, so healthgain 1 plus a full heart at Defense 4
        // heals 10.
        if (healthGain > 0 && GlobalStats.CheckAssist("ASSIST_DOUBHEAL"))
        {
            healthGain *= 2;
        }
        // Healing stops at MaxLife, but life already above MaxLife is not lowered. For example,
        // life 5 of 6 with a gain of 4 becomes 6.
        stats.CurrentLife = Mathf.Min(stats.CurrentLife + healthGain, Mathf.Max(stats.MaxLife, stats.CurrentLife));
        if (item.ItemGain != null)
        {
            // The double-item assist grants two items instead of one.
            Inventory.AcquireItem(item.ItemGain.name, !GlobalStats.CheckAssist("ASSIST_DOUBITEM") ? 1 : 2);
        }
        if (item.Upgrade != null)
        {
            ShopData.ApplyUpgrade(item.Upgrade);
            // Upgrades with a category other than None also pass the item's sprite to the
            // inventory's first-pickup callback.
            if (item.Upgrade.Type != UpgradeType.UpgradeCategory.None
                && Inventory.FirstItemPickupCallback != null)
            {
                Inventory.FirstItemPickupCallback(item.GetComponent<SpriteRenderer>().sprite);
            }
        }
        _pickupRecoveryTimer = PICKUP_RECOVERY_TIME;
    }
}
