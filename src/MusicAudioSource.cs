/*
 * Plays one music clip on the attached AudioSource with an optional start delay and a linear fade,
 * and can later fade it out and shut itself down. Awake creates the delay and fade timers, so the
 * public methods rely on it having run. Play arms the delay timer, and onDelayComplete starts the
 * clip and the fade timer. While the fade timer runs, FixedUpdate moves _currentVolume from the
 * start value to the end value. onFadeComplete snaps to the end value and, on a fade-out, calls
 * disable. Whenever the volume is recomputed it is _currentVolume times _volumeMultiplier times
 * _globalVolumeScale.
 */
using UnityEngine;

/// <summary>
/// Unity adds an AudioSource alongside this component, so the GetComponent call in getSource finds
/// one.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicAudioSource : MonoBehaviour
{
	// return the audio source on first use, caching it locally
	private AudioSource getSource()
	{
		if(_sourceRef == null)
		{
			_sourceRef = GetComponent<AudioSource>();
		}

		return _sourceRef;
	}

	public void Play(AudioClip clip, float targetVolumeScale, float delay, float fadeInTime)
	{
		// Re-enables the component in case disable turned it off, so FixedUpdate runs again and
		// FadeOut and FadeInSpecificClip accept calls.
		enabled = true;
		var source = getSource();
		source.enabled = true;
		source.Stop();
		source.clip = clip;
		source.volume = 0;

		_startFadeVolume = 0;
		_currentVolume = 0;
		_endFadeVolume = targetVolumeScale;
		_fadeTimer.reset(fadeInTime);
		// The fade stays paused here; onDelayComplete restarts it with this duration once the
		// delay ends.
		_fadeTimer.Paused = true;
		_fadingOut = false;

		if(delay > 0)
		{
			_delayTimer.reset(delay);
			_delayTimer.start();
		}
		else
		{
			_delayTimer.Paused = true;
			// With no delay the clip starts now, and the fade begins straight away.
			onDelayComplete();
		}
	}

	public bool FadeOut(float fadeOutTime)
	{
		// Returns false once Halt or a finished fade-out has disabled the component.
		if(!enabled)
			return false;

		var source = getSource();

		_delayTimer.Paused = true;

		_startFadeVolume = _currentVolume;
		_endFadeVolume = 0;
		_fadingOut = true;

		// With no clip, a disabled source or a zero time there is no fade: the timer is parked and
		// onFadeComplete runs now, setting volume 0 and disabling.
		if(source.clip != null && source.enabled && fadeOutTime > 0)
		{
			_fadeTimer.reset(fadeOutTime);
			_fadeTimer.start();
		}
		else
		{
			_fadeTimer.reset(1);
			_fadeTimer.Paused = true;
			onFadeComplete();
		}

		return true;
	}

	public void FadeInSpecificClip(AudioClip clipToFade, float targetVolumeScale, float fadeInTime)
	{
		if(!enabled)
			return;

		var source = getSource();

		// Ignores the call if another clip has since replaced this one.
		if(source.clip != clipToFade)
		{
			return;
		}

		_startFadeVolume = _currentVolume;
		_endFadeVolume = targetVolumeScale;
		_fadeTimer.reset(fadeInTime);
		_fadingOut = false;

		// While the delay is still pending, onDelayComplete starts this fade with the new target
		// and duration instead.
		if(!_delayTimer.IsRunning)
			_fadeTimer.start();
	}

	public bool FadeOutSpecificClip(AudioClip clip, float fadeOutTime)
	{
		var source = getSource();

		if(enabled && source.clip == clip)
		{
			FadeOut(fadeOutTime);
			return true;
		}

		return false;
	}

	public void ApplyVolumeMultiplier(float multiplier)
	{
		_volumeMultiplier = multiplier;
		// Applied at once, because FixedUpdate only rewrites the volume while a fade runs.
		getSource().volume = _currentVolume * _volumeMultiplier * _globalVolumeScale;
	}

	public void ApplyGlobalVolumeScale(float volumeScale)
	{
		_globalVolumeScale = volumeScale;
		getSource().volume = _currentVolume * _volumeMultiplier * _globalVolumeScale;
	}

	public void Halt()
	{
		// Stops immediately with no fade, and pausing both timers keeps either callback from
		// firing later.
		disable(getSource());
		_delayTimer.Paused = true;
		_fadeTimer.Paused = true;
	}

	public bool IsAlreadyPlaying(AudioClip clip, float volume)
	{
		var source = getSource();

		// Volumes count as equal within 0.02: with _currentVolume 0.5, a request for 0.51 returns
		// true.
		if(source.clip == clip && source.isPlaying &&		// same clip
			!_delayTimer.IsRunning && !_fadeTimer.IsRunning &&	// not delaying or fading
			Mathf.Abs(_currentVolume - volume) < 0.02f)	// volume is similar
			return true;

		return false;
	}

	//////////////////////////////////////////////////////////////
	private void Awake()
	{
		_delayTimer = new Timer(1, false, false, onDelayComplete);
		_fadeTimer = new Timer(1, false, false, onFadeComplete);
	}

	private void FixedUpdate()
	{
		_delayTimer.update();
		_fadeTimer.update();

		if(_fadeTimer.IsRunning)
		{
			// The arguments are elapsed time, start volume, total change and duration.
			_currentVolume = Easing.Linear(_fadeTimer.Duration - _fadeTimer.TimeRemaining, _startFadeVolume,
											_endFadeVolume - _startFadeVolume, _fadeTimer.Duration);

			// scale by global volume
			getSource().volume = _currentVolume * _volumeMultiplier * _globalVolumeScale;
		}
	}

	private void onDelayComplete()
	{
		var source = getSource();
		// Zeroing before Play makes the clip start silent, so the fade-in rises from 0.
		source.volume = 0;
		_currentVolume = 0;

		if(source.clip != null)
		{
			source.Play();
		}

		// A zero fade time skips the ramp and jumps straight to the target volume.
		if(_fadeTimer.Duration > 0)
		{
			_fadeTimer.resetAndStart();
		}
		else
		{
			_fadeTimer.reset(1);
			_fadeTimer.Paused = true;
			onFadeComplete();
		}
	}

	private void onFadeComplete()
	{
		var source = getSource();

		_currentVolume = _endFadeVolume;
		source.volume = _currentVolume * _volumeMultiplier * _globalVolumeScale;

		if(_fadingOut)
		{
			// Only a fade-out shuts playback down; a finished fade-in keeps playing at the target.
			disable(source);
		}
	}

	private void disable(AudioSource s)
	{
		s.Stop();
		s.clip = null;
		s.enabled = false;
		enabled = false;
	}

	//////////////////////////////////////////////////////////////
	private AudioSource _sourceRef;

	private Timer _delayTimer;
	private Timer _fadeTimer;

	private float _startFadeVolume, _endFadeVolume;
	private float _currentVolume;

	private bool _fadingOut;

	private float _volumeMultiplier = 1;
	private float _globalVolumeScale = 1;
}
