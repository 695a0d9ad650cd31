/*
 * Starts the assigned cutscene manually when this step runs.
 */
using UnityEngine;

public class CutsceneStartOtherCutscene : CutsceneBehavior
{
    public Cutscene_starter CutsceneToStart;

    public override void RunStep()
    {
        CutsceneToStart.StartManually();
    }
}
