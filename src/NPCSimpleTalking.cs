using UnityEngine;

public class NPCSimpleTalking : MonoBehaviour
{
    /*  This class is a variant of the regular NPCTalking that does not sync to a character,
     *  but instead ANIMATES a single animation that has been set by the user.
     */
    public NPCVoiceType ActorVoice;
    public string TalkAnimationName = "drai_talk_anim";
    public bool is_talking;
    public bool TalkTriggerMode;
    /// <summary>
    /// Re-randomised between 0.1 and 0.3 s after each trigger, giving the mouth movement an
    /// irregular rhythm.
    /// </summary>
    private float talking_cooldown = 0f;                 // Delay before the talk animation is played or triggered again
    private Animator anim;

    void Start() {
        anim = GetComponent<Animator>();
        GlobalEvents.Listen("talk_begin", this, onBeginTalking);
        GlobalEvents.Listen("talk_end", this, onStopTalking);
    }

    void FixedUpdate() {

        //handle talking anims
        if (talking_cooldown > 0) {
            talking_cooldown -= Time.fixedDeltaTime;
        }
        // While talking, the animation restarts or re-triggers every cooldown period, not just
        // once.
        if (is_talking && talking_cooldown <= 0.0f) {
            if (anim != null) {
                if (!TalkTriggerMode) {
                    anim.Play(TalkAnimationName);
                }
                else {
                    anim.SetTrigger(TalkAnimationName);
                }
            }

            talking_cooldown = Random.Range(0.1f, 0.3f);
        }
    }

    /// <summary>
    /// Reacts only when the event's actor matches this NPC's voice name; the event is expected to
    /// be a TalkingBeganEvent.
    /// </summary>
    void onBeginTalking(EventNotifier.Event talkingEvent) {
        if (ActorVoice == null) {
            Debug.LogWarning("Actor voice is null for NPC with talking script: " + gameObject.name + " in scene: " + gameObject.scene.name);
            return;
        }
        // A different event type makes the cast yield null and the Actor access throw.
        string actor = (talkingEvent as TalkingBeganEvent).Actor;
        if (actor == ActorVoice.NPCName) {
            is_talking = true;
        }
    }

    void onStopTalking(EventNotifier.Event talkingEvent) {
        if (ActorVoice == null) {
            Debug.LogWarning("Actor voice is null for NPC with talking script: " + gameObject.name + " in scene: " + gameObject.scene.name);
            return;
        }
        string actor = (talkingEvent as TalkingEndedEvent).Actor;
        if (actor == ActorVoice.NPCName) {
            is_talking = false;
            // Clearing the trigger stops a queued trigger from playing one more talk animation
            // after speech ends.
            if (TalkTriggerMode) {
                anim.ResetTrigger(TalkAnimationName);
            }
        }
    }

}
