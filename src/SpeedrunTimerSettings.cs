/// <summary>
/// Values of the "SPEED_TIMER" option.
/// </summary>
public enum SpeedrunTimerSettings
{
	Off = 0,
	On = 1,
}
