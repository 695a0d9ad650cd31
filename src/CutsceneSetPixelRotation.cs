/*
 * Sets the angle on the assigned pixel-art rotation component when the step runs.
 */
using UnityEngine;

public class CutsceneSetPixelRotation : CutsceneBehavior
{
    public PixelArtRotation.PixelRotation RotationObject;

    public int AngleToSet;
    
    public override void RunStep()
    {
        RotationObject.Angle = AngleToSet;
    }
}
