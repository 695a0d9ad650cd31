using System;
using UnityEngine;

/// <summary>
/// A box given by its centre Offset from an origin and its full Size, as collider data or as a
/// region to test points against. It is a struct: copies are edited freely.
/// </summary>
[Serializable]
public struct HitboxFrame
{
    public Vector2 Offset;
    public Vector2 Size;

    /// <summary>
    /// True when point lies in the box placed at origin (edges included).
    /// </summary>
    public bool Contains(Vector2 origin, Vector2 point)
    {
        Vector2 d = point - origin - Offset;
        return Mathf.Abs(d.x) <= Size.x * 0.5f && Mathf.Abs(d.y) <= Size.y * 0.5f;
    }

    public Vector2 GetRandomPosition(Vector2 origin)
    {
        return origin + Offset + new Vector2(UnityEngine.Random.Range(-0.5f, 0.5f) * Size.x, UnityEngine.Random.Range(-0.5f, 0.5f) * Size.y);
    }

    public void GatherHitboxData(BoxCollider2D collider)
    {
        Offset = collider.offset;
        Size = collider.size;
    }

    public void GatherHitboxData(CapsuleCollider2D collider)
    {
        Offset = collider.offset;
        Size = collider.size;
    }
}
