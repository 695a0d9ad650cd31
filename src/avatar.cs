/*
 * Drives the talking animation of a character, using the global talk_begin and talk_end events
 * filtered to the actor "avatar". While is_talking is set, FixedUpdate restarts the talk clips on
 * the body and both tentacle animators every 0.1 to 0.3 seconds. Whenever the body is back in
 * avatar_idle, it returns the tentacles to idle as well. OnDestroy removes the listeners
 * registered in Start.
 */
using UnityEngine;

public class avatar : MonoBehaviour, IPausable
{
    public DestroyAtAnim smoke;
    public bool is_talking;
    private float talking_cooldown;
    private Animator anim;
    public Animator tentacle_anim;
    public Animator tentacle_anim2;

    void Start()
    {
        anim = GetComponent<Animator>();
        GlobalEvents.Listen("talk_begin",  this, onBeginTalking);
        GlobalEvents.Listen("talk_end",  this, onStopTalking);
    }

    void FixedUpdate()
    {
        if(talking_cooldown > 0)
        {
            talking_cooldown -= Time.fixedDeltaTime;
        }

        if (is_talking && talking_cooldown <= 0)
        {
            anim.Play("avatar_talks_anim");
            tentacle_anim.Play("avatar_tentacle_talk");
            tentacle_anim2.Play("avatar_tentacle_talk2");
            // The random gap stops the mouth from flapping at a steady rhythm. It is counted down
            // in fixed-step seconds above.
            talking_cooldown = Random.Range(0.1f, 0.3f);
        }
        
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("avatar_idle"))
        {
            if(!tentacle_anim.GetCurrentAnimatorStateInfo(0).IsName("avatar_tentacle_idle"))
            {
                tentacle_anim.Play("avatar_tentacle_idle");
                tentacle_anim2.Play("avatar_tentacle_idle2");
            }
        }
    }

    private void onBeginTalking(EventNotifier.Event talkingEvent)
    {
        // The event must be a TalkingBeganEvent. Any other type makes the cast return null.
        if((talkingEvent as TalkingBeganEvent).Actor == "avatar")
        {
            is_talking = true;
        }
    }

    private void onStopTalking(EventNotifier.Event talkingEvent)
    {
        if((talkingEvent as TalkingEndedEvent).Actor == "avatar")
        {
            is_talking = false;
        }
    }

    void OnAppear()
    {
        var smokeInstance = Instantiate(smoke, transform.position, Quaternion.identity);

        // Since x and z are compared with themselves, this test depends only on whether scale y is
        // -1. When it is, the smoke is flipped to match.
        if(transform.localScale == new Vector3(transform.localScale.x, -1f, transform.localScale.z))
        {
            smokeInstance.transform.SetScaleY(-1f);
        }
    }

    private void OnDestroy()
    {
        GlobalEvents.RemoveAllListenersForOwner(this);
    }

}
