/*
 * Switches this actor's head between a talk animation and frame syncing, driven by global talk
 * events. When a talk_begin event names this actor's voice, it enables the animator, disables
 * FrameSync, and plays the grounded or flying clip according to MoveForward.grounded. The matching
 * talk_end event reverses both flags.
 */
using UnityEngine;

public class NemahDraiTalkingScript : MonoBehaviour 
{

	public Animator HeadAnimator;
	public SyncUpFrames FrameSync;
	public NPCMoveForward MoveForward;
	public string FlyingTalkAnimName =  "head_nemahdrai_flytalk_anim";
	public string GroundedTalkAnimName =  "head_nemahdrai_talk_anim";

	public NPCVoiceType ActorVoice;

	void Start () 
	{
		GlobalEvents.Listen ("talk_begin", this, onBeginTalking);
		GlobalEvents.Listen ("talk_end", this, onStopTalking);	
	}

	public void StopTalking ()
	{
		HeadAnimator.enabled = false;
		FrameSync.enabled = true;
	}

	private void onBeginTalking(EventNotifier.Event talkingEvent)
	{
		string otherName = (talkingEvent as TalkingBeganEvent).Actor;
		// Events are matched by NPC name, so talk from other actors is ignored.
		if(otherName == ActorVoice.NPCName)
		{
			HeadAnimator.enabled = true;
			FrameSync.enabled = false;
			// Without MoveForward, the animator is enabled but no clip is chosen.
			if(MoveForward != null)
			{
				if(MoveForward.grounded)
				{
					HeadAnimator.Play(GroundedTalkAnimName);
				}
				else 
				{
					HeadAnimator.Play(FlyingTalkAnimName);
				}
			}
		}
	}

	private void onStopTalking(EventNotifier.Event talkingEvent)
	{
		string otherName = (talkingEvent as TalkingEndedEvent).Actor;
		if(otherName == ActorVoice.NPCName)
		{
			StopTalking();
		}
	}
}
