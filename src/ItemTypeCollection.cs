/*
 * Asset holding an array of item types.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Item Type Collection", menuName = "Items/New Item Type Collection")]
public class ItemTypeCollection : ScriptableObject
{
    public ItemType[] ItemTypes;
}
