using UnityEngine;

/// <summary>
/// The walkable x span of a platform, from MinOffset to MaxOffset around this transform. Bosses
/// use it to pick where to land or reappear and which sorting layer to draw on.
/// </summary>
public class PlatformRange : MonoBehaviour
{
    public float MinOffset = -5f;
    public float MaxOffset = 5f;
    public string PlatformSortingLayer = "Default";
    public int PlatformSortingOrder;
    /// <summary>
    /// Reappear exactly at this transform instead of somewhere in the span.
    /// </summary>
    public bool UseSpecificSpawnPoint;

    public float Min { get { return transform.position.x + MinOffset; } }
    public float Max { get { return transform.position.x + MaxOffset; } }

    public float MinInBounds(float border)
    {
        return Min + border;
    }

    public float MaxInBounds(float border)
    {
        return Max - border;
    }

    /// <summary>
    /// Clamps x into the span shrunk by border on each side.
    /// </summary>
    public float GetPositionInBounds(float x, float border)
    {
        return Mathf.Clamp(x, MinInBounds(border), MaxInBounds(border));
    }

    public bool Contains(float x)
    {
        return x >= Min && x <= Max;
    }
}
