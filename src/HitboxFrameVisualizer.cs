using UnityEngine;

/// <summary>
/// Holds a HitboxFrame relative to this transform and draws it in the editor, so regions and
/// hitbox frames can be laid out in the scene.
/// </summary>
public class HitboxFrameVisualizer : MonoBehaviour
{
    public HitboxFrame Data;
    public Color GizmoColor = Color.red;

    private void OnDrawGizmos()
    {
        Gizmos.color = GizmoColor;
        Gizmos.DrawWireCube((Vector2)transform.position + Data.Offset, Data.Size);
    }
}
