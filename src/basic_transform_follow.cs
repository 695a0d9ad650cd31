/*
 * Each physics step, copies the target's position plus Offset onto the axes chosen in
 * AxesAffected. The other axes keep their own value. For example, with only X chosen, a target at
 * (3, 7), an offset of (1, 0) and this object at (0, 2), the result is (4, 2).
 */
using UnityEngine;

public class basic_transform_follow : MonoBehaviour, IPausable
{
    public GameObject follow_this;
    public Vector2 Offset;
    
    [BitMask(typeof(Pathing.Axis))]
    public Pathing.Axis AxesAffected = Pathing.Axis.X | Pathing.Axis.Y;

    void FixedUpdate()
    {
        var newPos = (Vector2)this.transform.position;
        var sourcePos = (Vector2)this.follow_this.transform.position + Offset;

        // Update only affected axes
        if ((this.AxesAffected & Pathing.Axis.X) != 0)
        {
            newPos.x = sourcePos.x;
        }
        if ((this.AxesAffected & Pathing.Axis.Y) != 0)
        {
            newPos.y = sourcePos.y;
        }

        this.transform.SetPosition2D(newPos);
    }
}
