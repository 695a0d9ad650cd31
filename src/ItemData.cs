/// <summary>
/// Pairs an item type with its saved stats at runtime. The quantity for the current world is cached
/// when the object is built. Each assignment writes back to the stats under that world's name.
/// </summary>
[System.Serializable]
public class ItemData
{
    public ItemType Type;
    public SaveData.ItemStatsModel Stats;

    private int _quantity;
    public int Quantity
    {
        get { return _quantity; }
        set 
        {
            _quantity = value;
            Stats.SetQuantity(RoomLoadingManager.GetCurrentWorldName(), _quantity);
        }
    }

    public bool HasBeenFound
    {
        get { return Stats.HasBeenFound; }
        set { Stats.HasBeenFound = value; }
    }

    public ItemData(ItemType type, SaveData.ItemStatsModel itemStats)
    {
        Type = type;
        Stats = itemStats;
        _quantity = Stats.GetQuantity(RoomLoadingManager.GetCurrentWorldName());
    }
}
