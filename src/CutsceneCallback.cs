/*
 * Invokes the OnStepCallback UnityEvent when its cutscene step runs.
 */
using UnityEngine;
using UnityEngine.Events;

public class CutsceneCallback : CutsceneBehavior
{
    public UnityEvent OnStepCallback;

    public override void RunStep()
    {
        if (OnStepCallback != null)
            OnStepCallback.Invoke();
    }
}
