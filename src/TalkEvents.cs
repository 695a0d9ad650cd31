/*
 * Event types that carry an actor name for the start and end of speech; listeners subscribe by the
 * NAME strings and compare Actor to pick out their own character.
 */
using UnityEngine;

#region Localization

public class TalkingBeganEvent : EventNotifier.Event
{
    public const string NAME = "talk_begin";

    public string Actor;

    public TalkingBeganEvent(string actor)
    {
        // Name is set to NAME so that listeners registered on "talk_begin" receive this event.
        Name = NAME;
        Actor = actor;
    }    
}

public class TalkingEndedEvent : EventNotifier.Event
{
    public const string NAME = "talk_end";

    public string Actor;

    public TalkingEndedEvent(string actor)
    {
        Name = NAME;
        Actor = actor;
    }
}

#endregion
