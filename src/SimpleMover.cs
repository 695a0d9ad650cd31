/*
 * Moves the object Speed units per physics step while arrow keys are held; horizontal and vertical
 * checks are independent, so diagonal movement combines both.
 */
using UnityEngine;

public class SimpleMover : MonoBehaviour
{
    public float Speed = 1f;

    void FixedUpdate()
    {
        // Left wins when both horizontal arrows are held, and down likewise wins over up below.
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            transform.SetLocalX(transform.position.x - Speed);
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            transform.SetLocalX(transform.position.x + Speed);
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            transform.SetLocalY(transform.position.y - Speed);
        }
        else if (Input.GetKey(KeyCode.UpArrow))
        {
            transform.SetLocalY(transform.position.y + Speed);
        }
    }
}
