/*
 * Plays a random sound from a set of sources at random intervals, scaled by the global effects
 * volume. Unless PlayOffscreen is set or the object is under a PooledObject, sounds stop while a
 * room offset exists for the object. That check is made again after each POST_ROOM_SWITCH event.
 */
using UnityEngine;

public class ambient_sound : MonoBehaviour, IPausable
{
    public AudioSource[] sounds;
    public float min_time = 1f;
    public float max_time = 2f;
    public float soundtimer = 2f;
    
    public bool PlayOffscreen;
    private bool _offscreen;

    void Start()
    {
        // Disable playing sounds when off-screen, but not for pooled objects
        if (!PlayOffscreen && GetComponentInParent<PooledObject>() == null)
        {
            checkOffscreen();
            GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostTransition);
        }
    }

    void FixedUpdate()
    {
        if(_offscreen)
            return;
        
        if (soundtimer > 0)
        {
            soundtimer -= Time.fixedDeltaTime;
        }

        if (soundtimer <= 0)
        {
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Length - 1. The sounds array must not be empty.
            int soundnum = Random.Range(0, sounds.Length);

            if(!sounds[soundnum].isPlaying)
            {
                sounds[soundnum].PlayOneShot(sounds[soundnum].clip, sounds[soundnum].volume * AudioSfxController.GetSfxVolume());
                
                // The timer is reset only when a sound actually started. If the chosen source was
                // busy, the timer stays at or below zero and the pick is tried again on the next
                // fixed step.
                soundtimer = Random.Range(min_time, max_time);
            }
            else
            {
                soundnum = Random.Range(0, sounds.Length);
            }
        }
    }

    private void onPostTransition(EventNotifier.Event e)
    {
        checkOffscreen();
    }

    private void checkOffscreen()
    {
        _offscreen = (RoomLoadingManager.GetRoomOffsetForObject(transform) != null);
    }
}
