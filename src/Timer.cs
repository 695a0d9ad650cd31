using System;
using UnityEngine;

/// A timer. Does timer things. This might be a bit too complex now.
public class Timer
{
	public bool Completed { get; private set; }

	public bool IsRunning { get { return !Completed && !Paused; } }

	public float TimeRemaining { get { return _TimeRemaining; } }
	/// <summary>
	/// Divides by Duration, so a zero duration gives infinity or NaN.
	/// </summary>
	public float TimeRemainingNormalized { get { return _TimeRemaining / Duration; } }

	public float Duration { get { return _Duration; } }
	/// <summary>
	/// With duration 5 and 2 remaining, Elapsed is 3.
	/// </summary>
	public float Elapsed { get { return _Duration - _TimeRemaining; } }

	
	public delegate void TimerCallback();
	
	/// Class constructor.
	public Timer(float duration, bool loops = false, bool startsImmediately = true, TimerCallback callback = null)
	{
		// A timer that does not start immediately begins paused and must be started with start().
		_TimeRemaining = _Duration = duration;
		Loops = loops;
		Callback = callback;
		Paused = !startsImmediately;
	}
	
	/// Start the timer.
	public void start()
	{
		Paused = false;
	}
	
	/// Reset the timer back to its initial length of time.
	public void reset()
	{
		// Does not touch Paused, so a paused timer stays paused after reset.
		_TimeRemaining = _Duration;
		Completed = false;
	}
	
	/// Reset the timer back to a specified length of time.
	/// <param name="duration">Duration.</param>
	public void reset(float duration)
	{
		_Duration = duration;
		reset();
	}
	
	/// Reset the timer back to its initial length of time, and then start it.
	public void resetAndStart()
	{
		reset();
		start();
	}
	
	/// Forces a timer to complete. You shouldn't normally need this.
	public void complete()
	{
		// The callback runs before the timer resets or completes, so it sees the old state.
		if (Callback != null)
			Callback();
		
		
		// A looping timer refills to the full duration and drops any overshoot, so it never sets
		// Completed.
		if (Loops) {
			_TimeRemaining = _Duration;
		} else
			Completed = true;
	}
	
	/// Updates a timer. Call this once per fixed update loop. In most cases, this will actually be using fixedDeltaTime, whereas the Unfixed variant will use deltaTime.
	public void update()
	{
		if (!Paused && !Completed) {
			
			_TimeRemaining -= Time.fixedDeltaTime;  //for rendering per fixedupdate
			
			// With a zero or negative duration this completes on the first update.
			if (_TimeRemaining <= 0)
				complete();
		}
	}
	
	/// Updates a timer, but using the unfixed delta time.
	public void updateUnfixed()
	{
		if (!Paused && !Completed) {
			_TimeRemaining -= Time.deltaTime;   //for rendering per update
			if (_TimeRemaining <= 0)
				complete();
		}
	}
	
	/// Updates a timer, using the unscaled delta time. This is important if you want to use a timer while the game is paused, or while the physics are being played at a different speed.
	public void updateUnscaled()
	{
		if (!Paused && !Completed) {
			// Keeps counting when Time.timeScale is zero.
			_TimeRemaining -= Time.unscaledDeltaTime;   //independent of Time.timeScale (for menus when paused, otherwise it pauses)
			if (_TimeRemaining <= 0)
				complete();
		}
	}
	
	/// Updates a timer, using a specific time amount of time. Usually used for cases where you need specific behavior.
	public void updateSpecific(float updateAmt)
	{
		if (!Paused && !Completed) {
			_TimeRemaining -= updateAmt;  
			if (_TimeRemaining <= 0)
				complete();
		}
	}
	
	/// Invalidates a timer - The callback won't be called, and the timer will no longer be updated. Normally used for ongoing timers.
	public void invalidate()
	{
		// The callback is cleared first so a later complete() call does nothing beyond setting
		// Completed.
		Callback = null;
		Completed = true;
	}
	
	/// Updates the amount of time remaining to the chosen value.
	public void UpdateToTimeRemaining(float timeRemaining)
	{
		// Does not change Duration, so the normalized value can go above 1.
		_TimeRemaining = timeRemaining;
	}
	
	/// time span: goes form the current time remaining to 0			
	public TimeSpan TimeSpanRemaining()
	{
		// Clamped at zero because the remaining time can go below zero on the step that completes.
		return TimeSpan.FromSeconds(Mathf.Max(0,_TimeRemaining));
	}

	
	public bool Loops;
	
	/// The callback to call after a timer is completed.
	public TimerCallback Callback;
	
	/// Whether the timer is paused.
	public bool Paused;
	
	private float _Duration, _TimeRemaining;
}
