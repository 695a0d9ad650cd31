using UnityEngine;

/// <summary>
/// Holds a HitboxFrame relative to this transform and draws it in the editor, so regions and
/// hitbox frames can be laid out in the scene.
/// </summary>
public class HitboxFrameVisualizer : MonoBehaviour
{
    [SerializeField] private HitboxFrame _data = new HitboxFrame();
    /// <summary>
    /// A copy, so a caller may edit it (NPCDemonSnailBrain mirrors it) without moving the region.
    /// </summary>
    public HitboxFrame Data
    {
        get { return new HitboxFrame { Offset = _data.Offset, Size = _data.Size }; }
        set { _data = value; }
    }
    public Color GizmoColor = Color.red;

    private void OnDrawGizmos()
    {
        Gizmos.color = GizmoColor;
        Gizmos.DrawWireCube((Vector2)transform.position + Data.Offset, Data.Size);
    }
}
