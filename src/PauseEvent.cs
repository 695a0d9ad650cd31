/*
 * Pause notification carrying a pause group and optional tag, named PAUSE so listeners registered
 * under NAME receive it.
 */
using UnityEngine;

public class PauseEvent : EventNotifier.Event
{
    public const string NAME = "PAUSE";

    public PauseController.PauseGroup PauseGroup;
    public string Tag;

    public PauseEvent(PauseController.PauseGroup pauseGroup, string tag = null)
    {
        Name = NAME;
        PauseGroup = pauseGroup;
        Tag = tag;
    }
}
