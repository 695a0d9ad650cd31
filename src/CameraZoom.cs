/*
 * Each key press changes the orthographic camera size by SizeDelta: minus enlarges the view and
 * equals shrinks it.
 */
using UnityEngine;

public class CameraZoom : MonoBehaviour
{
    public float SizeDelta = 10f;

    public Camera Camera;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Minus))
        {
            Camera.orthographicSize += SizeDelta;
        }
        else if (Input.GetKeyDown(KeyCode.Equals))
        {
            Camera.orthographicSize -= SizeDelta;
        }
    }
}
