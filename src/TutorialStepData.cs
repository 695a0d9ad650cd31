/*
 * An asset describing one tutorial step: whether it pauses the game, an optional highlight box and
 * text with their screen placement, how the step advances, and the global event and switches to
 * set when it does.
 */
using NaughtyAttributes;
using UnityEngine;

public class TutorialStepData : ScriptableObject
{
    public enum ProgressionType
    {
        Input,
        Automatic
    }

    public ProgressionType Progression;

    public bool PauseGame = true;

    public bool ShowHighlightBox;
    [ShowIf("ShowHighlightBox")]
    public Vector2 HighlightBoxPosition;
    [ShowIf("ShowHighlightBox")]
    public Vector2 HighlightBoxSize;

    public bool ShowText;
    [ShowIf("ShowText")][TextArea]
    public string TextToDisplay;
    [ShowIf("ShowText")]
    public Vector2 TextPosition;
    [ShowIf("ShowText")]
    public Vector2 TextBoxSize;

    /// <summary>
    /// ShowIf and HideIf name InputProgressionType below, so the input fields show only for Input
    /// steps and the automatic delay shows only for other steps.
    /// </summary>
    [ShowIf("InputProgressionType")]
    public float InputDelay = 1f;
    [ShowIf("InputProgressionType")]
    public string InputToProgress = ANY_INPUT;
    public const string ANY_INPUT = "any";
    public const char INPUT_SEPARATOR = '|';

    [HideIf("InputProgressionType")]
    public float AutomaticProgressionDelay = 2f;

    public string SendGlobalEventOnProgress;
    public string SetGlobalSwitchOn;
    public string SetGlobalSwitchOff;

    public bool InputProgressionType()
    {
        return Progression == ProgressionType.Input;
    }
}
