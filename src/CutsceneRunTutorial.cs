/*
 * Starts the assigned tutorial sequence through the tutorial manager.
 */
using UnityEngine;

public class CutsceneRunTutorial : CutsceneBehavior
{
    public TutorialSequenceData Tutorial;
    
    public override void RunStep()
    {
        TutorialManager.RunTutorial(Tutorial);
    }
}
