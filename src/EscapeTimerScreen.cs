/*
 * Overlay that shows the escape countdown from global stats, refreshing it each fixed step until a
 * hide or halt event arrives. Hide zeroes the display before popping, while halt pops with the
 * last shown time left in place.
 */
using System;

public class EscapeTimerScreen : AnimatedScreenState 
{
    public const string SHOW_ESCAPE_TIMER_EVENT = "SHOW_ESCAPE_TIMER";
    public const string HIDE_ESCAPE_TIMER_EVENT = "HIDE_ESCAPE_TIMER";
    public const string HALT_ESCAPE_TIMER_EVENT = "HALT_ESCAPE_TIMER";
    public const string SCREEN_NAME = "Escape Timer";
	
	public TimerDisplay Timer;

    private bool _hiding;
	
	protected override void Awake()
	{
		base.Awake();
		Timer.SetTime(GlobalStats.globstats.EscapeTimeRemaining());
		
		GlobalEvents.Listen(HIDE_ESCAPE_TIMER_EVENT, this, onHideTimer);
		GlobalEvents.Listen(HALT_ESCAPE_TIMER_EVENT, this, onHaltTimer);
	}

	protected override void Start()
	{
		// Clearing the parent's ChildScreen means checks on it, such as the HUD's item-pickup
		// guard, see null while this overlay is up.
		ParentScreen.ChildScreen = null;
		base.Start();
	}

	private void FixedUpdate()
	{
        // Once hidden or halted, updates stop, so the zeroed or frozen value is not overwritten
        // while the screen closes.
        if (!_hiding)
        {
			Timer.SetTime(GlobalStats.globstats.EscapeTimeRemaining());
        }
	}

    private void onHideTimer(EventNotifier.Event e)
    {
        _hiding = true;
        Timer.SetTime(TimeSpan.Zero);
        PopScreen();
    }

    private void onHaltTimer(EventNotifier.Event e)
    {
        _hiding = true;
        PopScreen();
    }
}
