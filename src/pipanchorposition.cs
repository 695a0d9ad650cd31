/*
 * Keeps a single anchor point 0.4 units ahead of the player in its facing direction and 2.875
 * above, and announces itself with an event when it spawns.
 */
using UnityEngine;

public class PipAnchorSpawnedEvent : EventNotifier.Event {

    public const string NAME = "PIPANCH_SPAWN";

    public pipanchorposition PipAnchorScript;

    public PipAnchorSpawnedEvent(pipanchorposition pipAnchorScript) {
        Name = NAME;

        PipAnchorScript = pipAnchorScript;
    }
}

public class pipanchorposition : MonoBehaviour, IPausable {

    public bool follow_hero = true;

    float xpos;
    float ypos;

    void Awake() {
        if (PlayerReference.PipAnchorTransform == null) {
            GlobalEvents.SendEvent(new PipAnchorSpawnedEvent(this), false);
        }
        else {
            Destroy(gameObject);
        }
    }

    void FixedUpdate() {
        // The anchor stays put while pip chases food, so pip's spring stops pulling it back toward
        // the player.
        if (follow_hero && !PlayerReference.PipScript.chasingfood) {
            transform.SetPosition2D(PlayerReference.Transform.position.x + 0.4f * PlayerReference.PlayerScript.direction, PlayerReference.Transform.position.y + 2.875f);
        }
    }
}
