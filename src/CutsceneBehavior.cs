/*
 * Base class for components that add behavior to a cutscene step. Awake subscribes RunStep to the
 * sibling Cutscene_steps, or logs an error when there is none. chooseStep points both that step
 * and its starter at a chosen next step.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class CutsceneBehavior : MonoBehaviour
{
    protected virtual void Awake()
    {
        if (GetComponent<Cutscene_steps>() == null)
        {
            Debug.LogError("Cutscene behavior on non-cutscene step object: " + gameObject.name + " parent: " + (gameObject.transform.parent != null ? gameObject.transform.parent.gameObject.name : "null"));
            return;
        }
        GetComponent<Cutscene_steps>().RunStepCallback += RunStep;
    }

    protected void chooseStep(Cutscene_steps step)
    {
        Cutscene_steps parentStep = GetComponent<Cutscene_steps>();
        parentStep.go_to_step = step;
        parentStep.GetStarter().next_step = step;
    }

    public abstract void RunStep();
}
