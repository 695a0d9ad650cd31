/*
 * Switches its own component off in Awake, so its per-frame callbacks never run.
 */
using UnityEngine;

public class RenderTextureToFile : MonoBehaviour
{
    void Awake()
    {
        enabled = false;
    }
}
