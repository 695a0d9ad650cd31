/*
 * Animates a character sprite. It fades the sprite's alpha in or out on OnAppear and OnDisappear
 * events from its own EventNotifier, replays a talk animation at short random intervals while the
 * "twigs" actor is talking, and can spawn a hire effect. Each fade lerps from the stored start
 * color toward an end color that has the same RGB.
 */
using System;
using UnityEngine;

public class twigs : MonoBehaviour, IPausable
{
	private void Start()
	{
		spriterenderer = GetComponent<SpriteRenderer>();
		GetComponent<EventNotifier>().Listen("OnAppear", this, OnAppear);
		GetComponent<EventNotifier>().Listen("OnDisappear", this, OnDisappear);
		
		start = spriterenderer.color;
		
		GlobalEvents.Listen("talk_begin", this, onBeginTalking);
		GlobalEvents.Listen("talk_end", this, onStopTalking);
		anim = GetComponent<Animator>();
	}
	
	
	private void FixedUpdate()
	{
		if (talking_cooldown > 0)
		{
			talking_cooldown -= Time.fixedDeltaTime;
		}
		
		if (is_talking && talking_cooldown <= 0)
		{
			anim.Play(TalkAnimationName);
			talking_cooldown = UnityEngine.Random.Range(0.1f, 0.22f);
		}
		
		if(appear){
			// t grows four times faster than time, so a fade finishes after a quarter second: 0.25
			// s × 4 gives t = 1.
			t += Time.fixedDeltaTime*4;
			spriterenderer.color = Color.Lerp (start,end,Mathf.Min(1,t));
		}
		
		if(disappear){
			t += Time.fixedDeltaTime*4;
			spriterenderer.color = Color.Lerp (start,end,Mathf.Min(1,t));
		}
		
		// Once a fade ends, the color it reached becomes the new start, so the next fade begins
		// from there.
		if(t >= 1){
			start = spriterenderer.color;
			appear = false;
			disappear = false;
			t = 0;
		}
	}
	public string TalkAnimationName = "twigs_talk_anim";
	
	public bool is_talking;
	
	
	private void OnHireEffect()
	{
		if (HireEffectPrefab != null)
		{
			Vector3 position = transform.position;
			// Without HireEffectLocation, the effect spawns at this object's own position.
			if (HireEffectLocation != null)
			{
				position = HireEffectLocation.position;
			}
			
			Instantiate(HireEffectPrefab, position, Quaternion.identity);
		}
	}
	
	public GameObject HireEffectPrefab;
	public Transform HireEffectLocation;
	
	private float talking_cooldown = 0;
	
	private Animator anim;
	
	private void OnDisappear (EventNotifier.Event e) {
		// Only alpha changes, because RGB is taken from start, so fading to 0 and back to 1 keeps
		// the sprite's tint.
		end = new Color (start.r, start.g, start.b, 0);
		appear = false;
		disappear = true;
	}
	private void OnAppear (EventNotifier.Event e) {
		end = new Color (start.r, start.g, start.b, 1);
		// Clearing the opposite flag stops a fade that is in progress, but t is not reset, so the
		// new fade picks up at the current t from the unchanged start color.
		disappear = false;
		appear = true;
	}
	
	private bool disappear = false;
	private bool appear = false;
	private float t = 0;
	private Color start,end;
	private SpriteRenderer spriterenderer;
	
	private void onBeginTalking(EventNotifier.Event talkingEvent)
	{
		var talkEvent = talkingEvent as TalkingBeganEvent;
		if (talkEvent.Actor == "twigs")
		{
			is_talking = true;
		}
	}
	
	private void onStopTalking(EventNotifier.Event talkingEvent)
	{
		var stopTalkEvent = talkingEvent as TalkingEndedEvent;
		if (stopTalkEvent.Actor == "twigs")
		{
			is_talking = false;
		}
	}
}
