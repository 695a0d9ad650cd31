/*
 * Makes an imp play its talking animation while a dialog actor matching one of its bop, bap or bip
 * flags is speaking. Global "talk_begin" and "talk_end" events set is_talking, and FixedUpdate
 * replays "imp_sit_talk" after a random short cooldown unless the imp is in an action animation.
 */
using UnityEngine;

public class imp_talk : MonoBehaviour {

    public bool bop;
	public bool bap;
	public bool bip;
	public bool is_talking;

	private float talking_cooldown;

    private bool in_action;

    Animator anim;

    void Start()
    {
        GlobalEvents.Listen("talk_begin", this, onBeginTalking);
        GlobalEvents.Listen("talk_end", this, onStopTalking);
        anim = GetComponent<Animator>();
    }

    void FixedUpdate()
    {
        if (talking_cooldown > 0)
        {
            talking_cooldown -= Time.fixedDeltaTime;
        }

        if (is_talking && talking_cooldown <= 0 && !in_action)
        {
            anim.Play("imp_sit_talk");
            // Each replay waits 0.1–0.22 seconds, giving the mouth movement an uneven rhythm.
            talking_cooldown = Random.Range(0.1f, 0.22f);
        }

        // in_action is set after the talk check, so that check sees the animator state from the
        // previous step.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("imp_action") || anim.GetCurrentAnimatorStateInfo(0).IsName("imp_start_action"))
        {
            in_action = true;
        }
        else
        {
            in_action = false;
        }
        
    }

    private void onBeginTalking(EventNotifier.Event talkingEvent)
    {
        // An imp with several flags set responds to any of those actors.
        if ((talkingEvent as TalkingBeganEvent).Actor == "bip" && bip)
        {
            is_talking = true;
        }

        if ((talkingEvent as TalkingBeganEvent).Actor == "bop" && bop)
        {
            is_talking = true;
        }

        if ((talkingEvent as TalkingBeganEvent).Actor == "bap" && bap)
        {
            is_talking = true;
        }
    }

    private void onStopTalking(EventNotifier.Event talkingEvent)
    {
        // Ending only clears is_talking when the actor matches a flag this imp has set.
        if ((talkingEvent as TalkingEndedEvent).Actor == "bip" && bip)
        {
            is_talking = false;
        }

        if ((talkingEvent as TalkingEndedEvent).Actor == "bop" && bop)
        {
            is_talking = false;
        }

        if ((talkingEvent as TalkingEndedEvent).Actor == "bap" && bap)
        {
            is_talking = false;
        }
    }
}
