/*
 * When its cutscene step runs, it switches each listener in the first list on and each in the
 * second list off through ToggleIfNecessary, doing the activations first.
 */
using UnityEngine;

public class CutsceneAffectSwitchListener : CutsceneBehavior
{
    public SwitchListener[] SwitchListenersToActivate;
    public SwitchListener[] SwitchListenersToDeactivate;

    public override void RunStep()
    {
        for (int i = 0; i < SwitchListenersToActivate.Length; ++i)
            SwitchListenersToActivate[i].ToggleIfNecessary(true);
        for (int i = 0; i < SwitchListenersToDeactivate.Length; ++i)
            SwitchListenersToDeactivate[i].ToggleIfNecessary(false);
    }
}
