/*
 * While gravincrease is set, raises mainobject's Rigidbody2D gravity scale by grav_value_change
 * per second of physics time.
 */
using UnityEngine;

public class gravity_changer : MonoBehaviour, IPausable
{
    public bool gravincrease;
    public GameObject mainobject;
    public float grav_value_change;

    void FixedUpdate()
    {
        if (gravincrease)
        {
            mainobject.GetComponent<Rigidbody2D>().gravityScale += grav_value_change * Time.fixedDeltaTime; //increases gravity over time
        }
    }
}
