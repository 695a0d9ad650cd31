/*
 * Passes Level and XPWorth to GlobalStats.AwardXP when its cutscene step runs.
 */
using UnityEngine;

public class CutsceneAwardXP : CutsceneBehavior
{
    public int Level = 1;
    public int XPWorth = 50;

    public override void RunStep()
    {
        GlobalStats.AwardXP(Level, XPWorth);
    }
}
