/*
 * Resume notification carrying a pause group and optional tag, named RESUME so listeners
 * registered under NAME receive it.
 */
using UnityEngine;

public class ResumeEvent : EventNotifier.Event
{
    public const string NAME = "RESUME";

    public PauseController.PauseGroup PauseGroup;
    public string Tag;

    public ResumeEvent(PauseController.PauseGroup pauseGroup, string tag = null)
    {
        Name = NAME;
        PauseGroup = pauseGroup;
        Tag = tag;
    }
}
