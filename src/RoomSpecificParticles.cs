/*
 * Starts and stops a particle system as the player enters and leaves the room that holds it, and
 * can fade a sprite mask's alpha cutoff over LerpDuration. OnFirstLoad caches speeds and
 * subscribes to the room-switch, post-room-switch and fog events. The pre-switch event tries to
 * enable the particles and the post-switch event tries to disable them. An object counts as in the
 * current room when RoomLoadingManager returns no offset for it. Enabling also needs fog on and,
 * if GlobalSwitchKeyReqOn is set, that global switch on.
 */
using UnityEngine;
using NaughtyAttributes;

public class RoomSpecificParticles : MonoBehaviour
{
    /// <summary>
    /// Broadcast under FOG_ENABLE. Enable true tries to start the particles with no prewarm or
    /// fade, and false stops them with a full clear, whatever the room.
    /// </summary>
    public class FogEnableEvent : EventNotifier.Event
    {
        public const string NAME = "FOG_ENABLE";
        
        public bool Enable;
        
        public FogEnableEvent(bool enable)
        {
            Name = NAME;
            Enable = enable;
        }
    }
    
    public ParticleSystem Particles;
    public bool AlsoStopChildEmitters;
    public ParticleSystemStopBehavior StopType;
    /// <summary>
    /// After a stop, the simulation speed becomes the default speed times this value. For example,
    /// a default of 1 with 0.5 lets the remaining particles play out at half speed.
    /// </summary>
    public float SpeedMultWhenStopping = 1f;
    public bool PrewarmWhenEnteringRoom = true;
    public bool LerpMaskAlpha;
    [ShowIf("LerpMaskAlpha")]
    public SpriteMask Mask;
    [ShowIf("LerpMaskAlpha")]
    public float LerpDuration = 1f;
    public bool AttemptPlayOnFirstLoad = true;
    
    public string GlobalSwitchKeyReqOn;
    
    private string _sceneName;
    private float _defaultSpeed;
    private float _stopSpeed;
    private bool _lerping;
    /// <summary>
    /// Direction of the mask fade: true fades alphaCutoff from 1 to 0 on entry, and false fades it
    /// from 0 to 1 on leaving.
    /// </summary>
    private bool _currentRoom;
    private float _lerpT;
    
    private void OnFirstLoad()
    {
        _sceneName = gameObject.scene.name;
        _defaultSpeed = Particles.main.simulationSpeed;
        // Both speeds are derived once here, and the event handlers rely on them, so OnFirstLoad
        // must run before any room or fog event arrives.
        _stopSpeed = _defaultSpeed * SpeedMultWhenStopping;
        
        GlobalEvents.Listen("ROOM_SWITCH", this, onPreTransition);
        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostTransition);
        GlobalEvents.Listen(FogEnableEvent.NAME, this, onFogEnable);
        
        if (AttemptPlayOnFirstLoad)
            attemptEnable(true, false);
    }

    public void ForceAttemptEnable()
    {
        attemptEnable(false, false);
    }

    /// <summary>
    /// Advances the fade by fixed time steps. For example, with LerpDuration 1 and _lerpT 0.25
    /// while entering, the cutoff is 0.75. At or past the duration it snaps to the end value and
    /// stops.
    /// </summary>
    private void FixedUpdate()
    {
        if (!_lerping)
            return;
        
        _lerpT += Time.fixedDeltaTime;
        if (_lerpT >= LerpDuration)
        {
            _lerping = false;
            Mask.alphaCutoff = _currentRoom ? 0f : 1f;
        }
        else
        {
            Mask.alphaCutoff = _currentRoom ? Mathf.Lerp(1f, 0f, _lerpT / LerpDuration) : Mathf.Lerp(0f, 1f, _lerpT / LerpDuration);
        }
    }

    private void onFogEnable(EventNotifier.Event e)
    {
        var fogEnableEvent = e as FogEnableEvent;
        if (fogEnableEvent.Enable)
        {
            attemptEnable(false, false);
        }
        else
        {
            attemptDisable(true, false);
        }
    }
    
    private void onPreTransition(EventNotifier.Event e)
    {
        attemptEnable(true, true);
    }

    private void onPostTransition(EventNotifier.Event e)
    {
        attemptDisable(false, true);
    }
    
    /// <summary>
    /// With no offset the object is in the current room, so the particles start if they are not
    /// already emitting and the fog and switch conditions hold. With an offset and a fade
    /// requested, the mask fades toward cutoff 1 for the room being left.
    /// </summary>
    private void attemptEnable(bool prewarm, bool lerp)
    {
        var offset = RoomLoadingManager.GetRoomOffsetForObject(transform);
        if (!offset.HasValue)
        {
            if (!Particles.isEmitting && PlayerReference.FogEnabled && (GlobalSwitchKeyReqOn.IsEmpty() || GlobalStats.GetSwitchState(GlobalSwitchKeyReqOn, false) == true))
            {
                var mm = Particles.main;
                // Prewarm is requested on first load and on room entry, but not for forced or
                // fog-driven enables.
                mm.prewarm = PrewarmWhenEnteringRoom && prewarm;
                Particles.Play();
                // Restores the normal speed that attemptDisable lowered to _stopSpeed.
                mm.simulationSpeed = _defaultSpeed;

                if (LerpMaskAlpha)
                {
                    if (lerp)
                    {
                        _lerping = true;
                        _lerpT = 0f;
                        _currentRoom = true;
                        Mask.alphaCutoff = 1f;
                    }
                    else
                    {
                        _lerping = false;
                        Mask.alphaCutoff = 0f;
                    }
                }
            }
        }
        else if (lerp && LerpMaskAlpha)
        {
            if (lerp)
            {
                _lerping = true;
                _lerpT = 0f;
                _currentRoom = false;
                Mask.alphaCutoff = 0f;                
            }
            else
            {
                _lerping = false;
                Mask.alphaCutoff = 1f;
            }
        }
    }

    /// <summary>
    /// With checkRoom set, the stop happens only for an object that now has a room offset. A
    /// forceFullStop clears the existing particles instead of using StopType.
    /// </summary>
    private void attemptDisable(bool forceFullStop, bool checkRoom)
    {
        if (Particles.isPlaying)
        {
            //if designers decide to stop the particle system when transitioning away from this room, do it
            if (!checkRoom || RoomLoadingManager.GetRoomOffsetForObject(transform) != null)
            {
                Particles.Stop(false, forceFullStop ? ParticleSystemStopBehavior.StopEmittingAndClear : StopType);

                var mm = Particles.main;
                mm.simulationSpeed = _stopSpeed;
            }
        }
    }
}
