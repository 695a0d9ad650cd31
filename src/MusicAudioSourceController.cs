/*
 * Exposes static music controls backed by one instance that owns a ring of MusicAudioSource
 * components. _currentSource points at the active source. Stopping a track fades that source and
 * advances the index, so the next track starts on a different source while the old one is still
 * fading out. Separately, FixedUpdate runs a volume-multiplier envelope that applies to every
 * source. Each static call logs an error and does nothing when no instance has registered.
 */
using UnityEngine;

[RequireComponent(typeof(GuaranteeSingleSpawn))]
public class MusicAudioSourceController : MonoBehaviour
{
    private static MusicAudioSourceController _instance;

    // Static methods
    public static void FadeIntoNewTrack(AudioClip clip, float targetVolumeScale, float newTrackDelay, float fadeInTime, float fadeOutTime, bool stopAllPreviousMusic = false)
    {
        // There are three paths. stopAllPreviousMusic fades every source. If the current source
        // already plays this clip at this scale, the call returns without restarting it.
        // Otherwise, only the current source fades and the index advances, so the new clip starts
        // on the next source.
        if (assertInstanceExists())
        {
            if (stopAllPreviousMusic)
            {
                _instance.stopAllMusic(fadeOutTime);
            }
            else if (_instance._audioSources[_instance._currentSource].IsAlreadyPlaying(clip, targetVolumeScale))
            {
                return;
            }
            else
            {
                _instance.stopMusic(fadeOutTime);
            }

            _instance.playMusic(clip, targetVolumeScale, newTrackDelay, fadeInTime);
        }
    }

    public static void PlayMusic(AudioClip clip, float targetVolumeScale, float delay, float fadeInTime)
    {
        // The index advances without fading anything, so whatever the previous source was playing
        // keeps playing.
        if (assertInstanceExists())
        {
            _instance.incrementCurrentSource();
            _instance.playMusic(clip, targetVolumeScale, delay, fadeInTime);
        }
    }

    public static void StopMusic(float fadeOutTime)
    {
        if (assertInstanceExists())
        {
            _instance.stopMusic(fadeOutTime);
        }
    }

    public static bool StopSpecificMusic(AudioClip clipToStop, float fadeOutTime)
    {
        // Returns false both when no instance exists and when the current source did not report
        // stopping.
        return assertInstanceExists() && _instance.stopSpecificMusic(clipToStop, fadeOutTime);
    }

    public static bool StopAllMusic(float fadeOutTime)
    {
        return assertInstanceExists() && _instance.stopAllMusic(fadeOutTime);
    }

    public static void FadeSpecificMusicToVolume(AudioClip clipToFade, float targetVolumeScale, float fadeInTime)
    {
        if (assertInstanceExists())
        {
            _instance.fadeSpecificMusicToVolume(clipToFade, targetVolumeScale, fadeInTime);
        }
    }

    public static void HaltAllMusic()
    {
        if (assertInstanceExists())
        {
            _instance.haltAllMusic();
        }
    }

    public static void ApplyVolumeMultiplierForDuration(float multiplier, float fadeOutTime, float fadeBackInTime, float multiplierDuration)
    {
        if (assertInstanceExists())
        {
            _instance.applyVolumeMultiplierForDuration(multiplier, fadeOutTime, fadeBackInTime, multiplierDuration);
        }
    }

    public static void ApplyVolumeMultiplierIndefinitely(float multiplier, float fadeOutTime)
    {
        if (assertInstanceExists())
        {
            // Passing -1 for the duration keeps the hold phase in FixedUpdate active forever, so
            // the volume never fades back.
            _instance.applyVolumeMultiplierForDuration(multiplier, fadeOutTime, -1f, -1f);
        }
    }

    public static void SetGlobalMusicVolumeScale(float volumeScale)
    {
        if (assertInstanceExists())
        {
            for (int i = 0; i < _instance._audioSources.Length; i++)
            {
                _instance._audioSources[i].ApplyGlobalVolumeScale(volumeScale);
            }
        }
    }

    /// <summary>
    /// Returns null, after logging an error, when no instance exists.
    /// </summary>
    public static GameObject GetGameObject()
    {
        if (assertInstanceExists())
        {
            return _instance.gameObject;
        }

        return null;
    }

    [SerializeField]
    private GuaranteeSingleSpawn _singleSpawnGuarantee;

    [SerializeField]
    private MusicAudioSource[] _audioSources;

    /// <summary>
    /// Index into _audioSources; it only moves through incrementCurrentSource, which wraps it back
    /// to 0.
    /// </summary>
    private int _currentSource;
    
    private void Awake()
    {
        // A copy marked for destruction by GuaranteeSingleSpawn does not replace the registered
        // instance.
        if (!_singleSpawnGuarantee.MarkedForDestruction)
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Seconds elapsed since the current volume envelope started, advanced by the fixed timestep.
    /// </summary>
    private float _t;

    private bool _changingVolumeMultiplier = false;

    private float _previousVolumeMultiplier;
    private float _fadeStartVolumeMultiplier;
    private float _targetVolumeMultiplier;
    private float _volumeMultFadeOutTime;
    private float _volumeMultFadeBackInTime;
    private float _volumeMultDuration;
    private float _currentVolumeMultiplier = 1f;

    /// <summary>
    /// Example: starting at 1.0, with a target of 0.5, fade-out 1, duration 2 and fade-back 1.
    /// While t &lt; 1 the value interpolates from 1.0 toward 0.5. From 1 to 3 it holds at 0.5. From
    /// 3 to 4 it interpolates back toward 1.0, and at 4 or later it snaps to 1.0 and the envelope
    /// ends. A zero fade time skips its interpolation branch, so Easing.Linear is not called with a
    /// zero duration.
    /// </summary>
    private void FixedUpdate()
    {
        if (_changingVolumeMultiplier)
        {
            _t += Time.fixedDeltaTime;
            // fading to new volume
            if (_t < _volumeMultFadeOutTime)
            {
                _currentVolumeMultiplier = Easing.Linear(_t, _fadeStartVolumeMultiplier, _targetVolumeMultiplier - _fadeStartVolumeMultiplier, _volumeMultFadeOutTime);
            }
            // staying at new volume
            else if (_volumeMultDuration < 0f || _t < _volumeMultFadeOutTime + _volumeMultDuration)
            {
                _currentVolumeMultiplier = _targetVolumeMultiplier;
            }
            // fading back to old volume
            else if (_volumeMultFadeBackInTime > 0f && _t < _volumeMultFadeOutTime + _volumeMultDuration + _volumeMultFadeBackInTime)
            {
                _currentVolumeMultiplier = Easing.Linear(_t - (_volumeMultFadeOutTime + _volumeMultDuration), _targetVolumeMultiplier, _previousVolumeMultiplier - _targetVolumeMultiplier, _volumeMultFadeBackInTime);
            }
            else
            {
                _currentVolumeMultiplier = _previousVolumeMultiplier;
                _changingVolumeMultiplier = false;
            }
            // The value is pushed to every source on every active step, including the last step
            // that restores the previous multiplier.
            for (int i = 0; i < _audioSources.Length; i++)
            {
                _audioSources[i].ApplyVolumeMultiplier(_currentVolumeMultiplier);
            }
        }
    }

    private void playMusic(AudioClip clip, float targetVolumeScale, float delay, float fadeInTime)
    {
        _audioSources[_currentSource].Play(clip, targetVolumeScale, delay, fadeInTime);
    }

    private void stopMusic(float fadeOutTime)
    {
        _audioSources[_currentSource].FadeOut(fadeOutTime);
        incrementCurrentSource();
    }

    /// <summary>
    /// Every source is asked to fade, but only a fade on the current source sets the result and
    /// advances the index.
    /// </summary>
    private bool stopAllMusic(float fadeOutTime)
    {
        bool anyDidUse = false;
        for (int i = 0; i < _audioSources.Length; i++)
        {
            if (_audioSources[i].FadeOut(fadeOutTime) && i == _currentSource)
            {
                anyDidUse = true;
            }
        }

        if (anyDidUse)
        {
            incrementCurrentSource();
        }

        return anyDidUse;
    }

    private bool stopSpecificMusic(AudioClip clip, float fadeOutTime)
    {
        bool anyDidUse = false;
        for (int i = 0; i < _audioSources.Length; i++)
        {
            if (_audioSources[i].FadeOutSpecificClip(clip, fadeOutTime) && i == _currentSource)
            {
                anyDidUse = true;
            }
        }

        if (anyDidUse)
        {
            incrementCurrentSource();
        }

        return anyDidUse;
    }

    /// <summary>
    /// Offers the fade to every source and leaves _currentSource unchanged.
    /// </summary>
    private void fadeSpecificMusicToVolume(AudioClip clipToFade, float targetVolumeScale, float fadeInTime)
    {
        for (int i = 0; i < _audioSources.Length; i++)
        {
            _audioSources[i].FadeInSpecificClip(clipToFade, targetVolumeScale, fadeInTime);
        }
    }

    /// <summary>
    /// Wraps around. With two sources, the index goes 0, 1, 0.
    /// </summary>
    private void incrementCurrentSource()
    {
        _currentSource++;
        if (_currentSource >= _audioSources.Length)
        {
            _currentSource = 0;
        }
    }
    
    private void haltAllMusic()
    {
        for (int i = 0; i < _audioSources.Length; i++)
        {
            _audioSources[i].Halt();
        }
    }

    /// <summary>
    /// If an envelope is already running, the earlier restore level is kept, so the fade back
    /// returns to the level from before the first envelope rather than to a mid-fade value. The new
    /// fade starts from the current value, so the volume does not jump.
    /// </summary>
    private void applyVolumeMultiplierForDuration(float multiplier, float fadeOutTime, float fadeBackInTime, float multiplierDuration)
    {
        _t = 0f;
        _previousVolumeMultiplier = _changingVolumeMultiplier ? _previousVolumeMultiplier : _currentVolumeMultiplier;
        _fadeStartVolumeMultiplier = _currentVolumeMultiplier;
        _targetVolumeMultiplier = multiplier;
        _volumeMultFadeOutTime = fadeOutTime;
        _volumeMultFadeBackInTime = fadeBackInTime;
        _volumeMultDuration = multiplierDuration;
        _changingVolumeMultiplier = true;
    }

    private static bool assertInstanceExists()
    {
        bool playerExists = _instance != null;
        if (!playerExists)
        {
            Debug.LogError("Attempted to use MusicAudioSourceController but no instance exists!");
        }

        return playerExists;
    }
}
