/*
 * Plays the AnimToPlay state on this object's Animator each time the global event named EventName
 * fires, and removes that listener when destroyed.
 */
using UnityEngine;

public class PlayAnimOnEvent : MonoBehaviour
{
    public string EventName;
    public string AnimToPlay;

    void Awake() {
        GlobalEvents.Listen(EventName, this, onEvent);
    }

    void onEvent(EventNotifier.Event e) {
        // Needs an Animator on the same GameObject; it is looked up on every event.
        GetComponent<Animator>().Play(AnimToPlay);
    }

    void OnDestroy() {
        GlobalEvents.RemoveListenersForOwnerAndEventName(this, EventName);
    }
}
