/*
 * Writes a message set in the inspector to the Unity console when the step runs.
 */
using UnityEngine;

public class CutsceneDebugLog : CutsceneBehavior
{
    [TextArea]
    public string LogMessage;
    
    public override void RunStep()
    {
        Debug.Log(LogMessage);
    }
}
