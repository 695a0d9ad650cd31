using UnityEngine;

//An object containing lore.
[CreateAssetMenu(fileName = "New Lore Item", menuName = "Lore/New Lore Item")]
public class LoreItem : ScriptableObject
{
    //name of this lore item
    public string entryName;

    //description of this lore item
    [TextArea]
    public string description;

    //the animation displayed on the glossbook when the player has unlocked this entry
    public RuntimeAnimatorController displayAnimationController;

    //the sprite displayed on the glossbook when the player has not found this entry
    public Sprite fallbackSprite;

    /// <summary>
    /// Overridden by EnemyType so that kills also count as an encounter.
    /// </summary>
    public virtual bool Encountered()
    {
        // Matched by asset name, not entryName, so renaming the asset changes which unlock it
        // reads.
        return SaveData.UnlockedLoreItems.Contains(this.name);
    }
}
