/// <summary>
/// Facing of an NPC. The values are the x sign, so (int)direction mirrors offsets.
/// </summary>
public enum monsterdirection
{
    left = -1,
    right = 1
}
