using UnityEngine;

//Stores default information about an Item.
[CreateAssetMenu(fileName = "New Item Type", menuName = "Items/New Item Type")]
public class ItemType : ScriptableObject
{
    //Categories items can belong too.
    public enum CarryCategory
    {
        Stone,
        Sticky,
        Stinky,
        SunFruit,
        /// <summary>
        /// Not a real category: its value equals the number of categories above (4), so it must
        /// stay last.
        /// </summary>
        NumCategories
    }

    //Visuals/Audio for an Item.
    public Sprite GameplaySprite;
    public Sprite PickupSprite;
    public Sprite UISprite;
    public Sprite HighResIcon;
    public AudioClip HitGroundSound;
    public AudioClip HitEntitySound;

    //Fanfare grim plays the first time the item is picked up
    public AudioClip FanfareOnFirstPickup;

    //description + title of the item when its picked up.
    public string PickupTitle = "The Item";

    //Tag that scripts can use.
    public string Tag;

    //a few gameplay modifiers for weight/smellyness, etc
    public float PushPower;
    public int NutritionalValue;
    public bool AttractBat;
    public bool Sticky;
    public bool IncreasesLight;
    public bool Stink;
    public Vector2 ColliderOffset;

    //the amount of this item the player gets by default when they havent picked it up yet.
    public int StartingQuantity;

    //the amount of this specific item the player can carry.
    public CarryCategory MaxQuantityType;
    public bool Infinite;

    //	Whether this item is given to the player at game start
    public bool StartingItem;
    /// <summary>
    /// Defaults to a very small mass, not zero.
    /// </summary>
    public float Mass = .0001f;
    public Color TrajectoryColor = Color.gray;

    //a description of what the item does.
    [TextArea]
    public string Description;

    [TextArea]
    public string InventoryDescription;

    public TutorialSequenceData FirstPickupTutorial;
}
