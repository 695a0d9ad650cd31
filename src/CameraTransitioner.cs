/*
 * On every "ROOM_SWITCH" event, lerps toward the origin over TransitionDuration, then calls the
 * event's loading manager when the lerp completes.
 */
using UnityEngine;

public class CameraTransitioner : MonoBehaviour {
    public PositionLerper PositionLerper;
    public float TransitionDuration;

    void Start() {
        GlobalEvents.Listen("ROOM_SWITCH", this, onTransitionBegin);
    }

    void onTransitionBegin(EventNotifier.Event e) {
        PositionLerper.LerpCompleteCallback = (e as RoomTransitionEvent).LoadingManager.OnTransitionComplete;
        PositionLerper.BeginLerp(Vector2.zero, TransitionDuration);
    }
}
