/// <summary>
/// Values of the "LOCK_RES" option.
/// </summary>
public static class OptionsManager
{
	public enum LockResolution
	{
		Off = 0,
		On = 1,
	}
}
