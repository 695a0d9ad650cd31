/*
 * Sets a chosen component's enabled flag to Enable; a missing component is skipped.
 */
using UnityEngine;

public class CutsceneEnableComponent : CutsceneBehavior
{
    public MonoBehaviour ComponentToEnable;
    public bool Enable = true;

    public override void RunStep()
    {
        if (ComponentToEnable != null)
            ComponentToEnable.enabled = Enable;
    }
}
