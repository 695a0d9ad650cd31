using UnityEngine;

/// <summary>
/// Reports whether a small box at this transform overlaps ground. It refreshes every physics
/// step; Recalculate refreshes at once, for use right after the owner moved.
/// </summary>
public class SimpleGroundCheck : MonoBehaviour, IPausable
{
    public LayerMask GroundMask;
    public Vector2 Size = new Vector2(0.5f, 0.1f);

    public bool Grounded { get; private set; }

    public void Recalculate()
    {
        Grounded = Physics2D.OverlapBox(transform.position, Size, 0f, GroundMask) != null;
    }

    private void FixedUpdate()
    {
        Recalculate();
    }
}
