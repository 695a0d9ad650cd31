/*
 * Event named PIP_SPAWN that carries the game object of a newly spawned Pip.
 */
using UnityEngine;

public class PipSpawnedEvent : EventNotifier.Event
{
    public const string NAME = "PIP_SPAWN";
    public GameObject PipObject;

    public PipSpawnedEvent(GameObject pip)
    {
        Name = NAME;
        PipObject = pip;
    }
}
