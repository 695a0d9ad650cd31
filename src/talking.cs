/*
 * Drives a cutscene head that follows cutscene_headtransform. While the "barbar" actor is talking,
 * it plays a random talk animation after each short random cooldown, and stops when the talk ends
 * or when _talkingT passes MaxTimeToTalk. Talk start and end arrive as global events, and the
 * listeners are removed on destroy.
 */
using System;
using UnityEngine;

public class talking : MonoBehaviour, IPausable
{
	void Awake()
	{
		headanim = GetComponent<Animator>();
		GlobalEvents.Listen("talk_begin", this, onBeginTalking);
		GlobalEvents.Listen("talk_end", this, onStopTalking);
	}
	
	private void FixedUpdate()
	{
		transform.position = cutscene_headtransform.transform.position;
		if (talk_cooldown > 0)
		{
			talk_cooldown -= Time.fixedDeltaTime;
		}
		
		// _talkingT advances by one fixed step only when a cooldown has run out, not on every
		// step. For example, with a 0.02 s step and cooldowns of about 0.3 s, a 10 s cap takes
		// about 500 animations, roughly 150 s.
		if (is_talking && talk_cooldown <= 0)
		{
			_talkingT += Time.fixedDeltaTime;
			if (_talkingT > MaxTimeToTalk)
			{
				_talkingT = 0;
				is_talking = false;
			}
			else if (is_falling)
			{
				headanim.Play("cutscene_barbar_head_falltalk");
				talk_cooldown = UnityEngine.Random.Range(0.2f, 0.55f);
			}
			else
			{
				// Random.Range(0, 3) returns 0, 1 or 2; a 0 falls to the default branch and plays
				// talk_1.
				OnTalkAnim(UnityEngine.Random.Range(0, 3));
				talk_cooldown = UnityEngine.Random.Range(0.2f, 0.4f);
			}
		}
	}
	
	private void onBeginTalking(EventNotifier.Event talkingEvent)
	{
		var talkEvent = talkingEvent as TalkingBeganEvent;
		if (talkEvent.Actor == "barbar")
		{
			_talkingT = 0;
			is_talking = true;
		}
	}
	
	private void onStopTalking(EventNotifier.Event talkingEvent)
	{
		var stopTalkEvent = talkingEvent as TalkingEndedEvent;
		if (stopTalkEvent.Actor == "barbar")
		{
			_talkingT = 0;
			is_talking = false;
		}
	}
	
	
	private void OnTalkAnim(int randomvalue)
	{
		switch (randomvalue)
		{
		case 1: headanim.Play("talk_2"); break;
		case 2: headanim.Play("talk_3"); break;
		default: headanim.Play("talk_1"); break;
		}
	}
	
	private void OnDestroy()
	{
		GlobalEvents.RemoveAllListenersForOwner(this);
	}
	
	public GameObject cutscene_headtransform;
	public bool is_falling = false;
	
	public float MaxTimeToTalk = 10.0f;
	
	private Animator headanim;
	
	private float talk_cooldown = 0;
	
	private bool is_talking = false;
	
	private float _talkingT = 0;
}
