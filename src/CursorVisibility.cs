/*
 * Applies the Visible flag to the system cursor once at Start, then disables this component.
 */
using UnityEngine;

public class CursorVisibility : MonoBehaviour
{
    public bool Visible = false;
    void Start()
    {
        Cursor.visible = Visible;
        this.enabled = false;
    }
}
