/*
 * An asset pairing a tutorial tag with its ordered list of steps.
 */
using NaughtyAttributes;
using UnityEngine;

public class TutorialSequenceData : ScriptableObject
{
    public string TutorialTag;
    [ReorderableList]
    public TutorialStepData[] Steps;
}
