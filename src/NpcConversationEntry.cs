/*
 * Defines one step of a conversation. A step is either a single line with a speaker, a voice and a
 * following entry, or a set of choices that each lead to their own entry. Both kinds can also
 * carry an optional sound, switches to toggle and timings, and SetupStepHelper copies those shared
 * settings onto a cutscene step.
 */
using UnityEngine;
using NaughtyAttributes;

public class NpcConversationEntry : ScriptableObject
{
    public enum EntryType { SingleLine, DialogChoice }
    public enum Speaker { TargetNpc, Barbar, Pip, Drai, Twigs, Drake, Custom1, Custom2 }

    public EntryType Type;

    [ShowIf("singleLineType")]
    public string Text;
    [ShowIf("singleLineType")]
    public NPCVoiceType VoiceType;
    [ShowIf("singleLineType")]
    public Speaker NpcSpeaker;

    [ShowIf("singleLineType")]
    public NpcConversationEntry NextEntry;

    [System.Serializable]
    public struct DialogChoice
    {
        public string ChoiceText;
        public NpcConversationEntry NextEntry;
    }
    [ShowIf("dialogChoiceType")]
    public DialogChoice[] DialogChoices;

    public AudioClip SfxToPlay;
    public string GlobalSwitchToSetOn;
    public string GlobalSwitchToSetOff;

    public float StepDuration = 2;
    public float TextDuration = 1;

    [ShowIf("hasSfx")]
    public float SfxVolume = 0.8f;

    /// <summary>
    /// These methods are looked up by name from the ShowIf attributes above, so only the fields for
    /// the current Type, and the volume when a sound is set, appear in the inspector.
    /// </summary>
    private bool singleLineType()
    {
        return Type == EntryType.SingleLine;
    }
    private bool dialogChoiceType()
    {
        return Type == EntryType.DialogChoice;
    }
    private bool hasSfx()
    {
        return SfxToPlay != null;
    }

    /// <summary>
    /// Only timing, sound and switch fields are copied here; text, voice, speaker and next-entry
    /// fields are left untouched.
    /// </summary>
    public void SetupStepHelper(Cutscene_steps step)
    {
        step.event_duration = StepDuration;
        step.text_duration = TextDuration;

        step.Sound_to_play = SfxToPlay;
        step.sound_volume = SfxVolume;

        step.set_this_global_switch_ON = GlobalSwitchToSetOn;
        step.set_this_global_switch_OFF = GlobalSwitchToSetOff;
    }
}
