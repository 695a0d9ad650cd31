/*
 * Turns a camera off when a pause event for its configured pause group arrives, and back on when
 * the matching resume event arrives. It listens through GlobalEvents from Awake.
 */
using UnityEngine;
using UnityEngine.Delaunay;
using XftWeapon;

public class CameraPauser : MonoBehaviour
{
    public PauseController.PauseGroup PauseGroup;
    public Camera Camera;

    private void Awake()
    {
        GlobalEvents.Listen(PauseEvent.NAME, this, onPause);
        GlobalEvents.Listen(ResumeEvent.NAME, this, onResume);
    }

    private void onPause(EventNotifier.Event e)
    {
        // Events for other pause groups are ignored, so cameras in different groups pause
        // independently.
        if ((e as PauseEvent).PauseGroup == PauseGroup)
            Camera.enabled = false;
    }

    private void onResume(EventNotifier.Event e)
    {
        if ((e as ResumeEvent).PauseGroup == PauseGroup)
            Camera.enabled = true;
    }
}
