/*
 * Shows a charge meter whose bar fills to the percent carried by update events, and pops itself
 * when a hide event arrives.
 */
using UnityEngine;

public class PipChargeMeterScreen : AnimatedScreenState
{
	public class UpdateEvent : EventNotifier.Event
	{
		public const string NAME = "UP_PIP_METER";
		public float Percent;
		
		public UpdateEvent(float percent)
		{
			Name = NAME;
			Percent = percent;
		}
	}
	
	public const string SCREEN_NAME = "Pip Charge Meter";
	public const string SHOW_PIP_METER_EVENT = "SHOW_PIP_METER";
	public const string HIDE_PIP_METER_EVENT = "HIDE_PIP_METER";
	
	public UILerpBar Bar;
	
	protected override void Awake()
	{
		base.Awake();
		Bar.FillToPercent(0);
		// This literal is the same string as UpdateEvent.NAME.
		GlobalEvents.Listen("UP_PIP_METER", this, onUpdateMeter);
		GlobalEvents.Listen(HIDE_PIP_METER_EVENT, this, onHideMeter);
	}


    void onUpdateMeter(EventNotifier.Event e)
    {
        // The event must be an UpdateEvent. Any other type makes the cast null and this line
        // throws.
        Bar.FillToPercent((e as PipChargeMeterScreen.UpdateEvent).Percent);
    }

    void onHideMeter(EventNotifier.Event e)
    {
    	// Closes this screen through the AnimatedScreenState stack.
    	PopScreen();
    }
}
