/*
 * Every physics step sets has_monsters if any enemy or untouchable_enemy collider overlaps a
 * boxsize box at this transform's local position; the cast has zero length, so it only tests
 * overlap.
 */
using UnityEngine;

public class monster_check : MonoBehaviour
{

    public bool has_monsters;
    public Vector2 boxsize;
    bool collision;



    void FixedUpdate()
    {

        collision = Physics2D.BoxCast(transform.localPosition,
            new Vector2(boxsize.x, boxsize.y),
            0,
            new Vector2(0, 0),
            0,
            1 << LayerMask.NameToLayer("untouchable_enemy") | 1 << LayerMask.NameToLayer("enemy"));
        if (collision)
        { 
            has_monsters = true;
        }
        else
        {  
            has_monsters = false;
        }
    }

}
