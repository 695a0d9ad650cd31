/*
 * Records that the game is completed in the global stats when the step runs.
 */
using UnityEngine;

public class CutsceneMarkGameCompleted : CutsceneBehavior
{
    public override void RunStep()
    {
        GlobalStats.globstats.MarkGameCompleted();
    }
}
