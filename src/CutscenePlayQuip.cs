/*
 * Plays one contextual quip, either a fixed one or the first acceptable one from a shuffled list,
 * and sets a linked step's duration according to whether a quip was found. One-time quips also get
 * their key added to the death-persistent keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class CutscenePlayQuip : CutsceneBehavior
{
    public enum StepType
    {
        Single, Multiple
    }
    public StepType Type;

    [HideIf("IsMultiple")]
    public ContextualDialogQuip Quip;
    [ShowIf("IsMultiple")]
    public List<ContextualDialogQuip> PossibleQuips;
    

    public float QuipStepDuration = 2f;
    public float NoQuipStepDuration = 0.1f;
    public Cutscene_steps StepsToApplyDuration;


    public bool IsMultiple()
    {
        return Type == StepType.Multiple;
    }

    public override void RunStep()
    {
        ContextualDialogQuip quipToRun = null;
        
        if (Type == StepType.Single)
        {
            quipToRun = Quip;
        }
        else
        {
            // Shuffling first makes the pick random among the quips that QuipOk accepts.
            PossibleQuips.Shuffle();

            for (int ind = 0; ind < PossibleQuips.Count; ind++)
            {
                if (ContextualDialogQuipManager.QuipOk(PossibleQuips[ind]))
                {
                    quipToRun = PossibleQuips[ind];
                    break;
                }
            }
        }


        if (quipToRun != null)
        {
            // The duration is set before the quip runs; when no quip is found, the short
            // NoQuipStepDuration lets the cutscene move on quickly.
            if (StepsToApplyDuration != null)
                StepsToApplyDuration.event_duration = QuipStepDuration;

            //Don't need to check mute on this callback - it's based on a dialog prompt
            //which will pause the game once the quip is complete
            ContextualDialogQuipManager.RunQuipIfOk(quipToRun, true);

            // The key is added only if absent, because Dictionary.Add throws on a duplicate key.
            if (quipToRun.OneTimeQuip && !SaveData.DeathPersistentKeys.ContainsKey(quipToRun.PersistentSaveKey))
            {
                SaveData.DeathPersistentKeys.Add(quipToRun.PersistentSaveKey, true);
            }
        }
        else
        {
            if (StepsToApplyDuration != null)
                StepsToApplyDuration.event_duration = NoQuipStepDuration;
        }
    }
}
