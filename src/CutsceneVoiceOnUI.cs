/*
 * Shows this step's text through the required SaveGameText with the chosen NPC voice, first
 * clearing its savesound.
 */
using UnityEngine;

[RequireComponent(typeof(SaveGameText))]
public class CutsceneVoiceOnUI : CutsceneBehavior
{
    [TextArea]
    public string Text;

    public NPCVoiceType VoiceType;

    public override void RunStep()
    {
        SaveGameText sgt = GetComponent<SaveGameText>();
        sgt.SaveGameVoice = VoiceType;
        sgt.savesound = null;
        sgt.ShowText(Text, null);
    }
}
