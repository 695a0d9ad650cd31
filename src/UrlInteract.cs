/*
 * Opens UrlToOpen once the Input button has been held for DurationToHold, reporting hold progress
 * from 0 to 1 through OnTimeHeld. A new hold starts only when _cooldown reports Completed, and
 * _cooldown is restarted on every step the button is held.
 */
using UnityEngine;
using UnityEngine.Events;

public class UrlInteract : MonoBehaviour, IPausable
{
	void Awake()
	{
		_holdTimer = new Timer( DurationToHold, false, false, () => { openUrl(); } );
		_cooldown = new Timer( Cooldown, false, true );
		_cooldown.complete();
	}

	void Start()
	{
		if( OnTimeHeld != null )
			OnTimeHeld.Invoke( 0f );
	}

	void FixedUpdate()
	{
		if( OnAnyButtonPressed != null && InputHelper.AnyButtonBegin() )
			OnAnyButtonPressed.Invoke();

		if( InputHelper.GetButtonHeld( Input ) )
		{
			if( _holdTimer.IsRunning )
			{
				_holdTimer.update();
				
				if ( OnTimeHeld != null )
					OnTimeHeld.Invoke( 1f - _holdTimer.TimeRemaining / _holdTimer.Duration );
			}
			else if( _cooldown.Completed )
			{
				// A zero hold duration opens the link on the press itself, without using the hold
				// timer.
				if( DurationToHold == 0f )
					openUrl();
				else
					_holdTimer.resetAndStart();
			}

			_cooldown.resetAndStart();
		}
		else
		{
			_holdTimer.Paused = true;

			// Releasing the button resets any progress display to 0.
			if( OnTimeHeld != null )
				OnTimeHeld.Invoke( 0f );
		}

		_cooldown.update();
	}

	private void openUrl()
	{
		Application.OpenURL( UrlToOpen );

		if( OnTimeHeld != null )
			OnTimeHeld.Invoke( 0f );
	}

	public string Input = "UISubmit";

	public float DurationToHold;
	public float Cooldown = 0.05f;
	public string UrlToOpen;

	public TimeHeldEvent OnTimeHeld;

	public UnityEvent OnAnyButtonPressed;

	private Timer _holdTimer;
	private Timer _cooldown;

	[System.Serializable]
	public class TimeHeldEvent : UnityEvent<float>
	{
	}
}
