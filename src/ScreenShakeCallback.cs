/*
 * Provides a parameterless public method that shakes the main camera by ShakeImpact, so it can be
 * called from UnityEvents.
 */
using UnityEngine;

public class ScreenShakeCallback : MonoBehaviour
{
    public float ShakeImpact = 2.0f;

    public void DoScreenShake()
    {
        CameraShakeHelpers.ShakeWithImpact(Camera.main, ShakeImpact);
    }
}
