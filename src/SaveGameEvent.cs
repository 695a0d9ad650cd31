/*
 * Event named SAVE carrying two flags, ShouldRecoverStats and ShowAutosaveIcon, for its listeners
 * to read.
 */
using UnityEngine;

public class SaveGameEvent : EventNotifier.Event
{
	public const string NAME = "SAVE";

	public bool ShouldRecoverStats;
	public bool ShowAutosaveIcon;

	/// <summary>
	/// With no arguments, both flags are false.
	/// </summary>
	public SaveGameEvent() : this(false, false)
	{
	}

	public SaveGameEvent(bool recoverStats, bool showAutosaveIcon) : base(NAME)
	{
		ShouldRecoverStats = recoverStats;
		ShowAutosaveIcon = showAutosaveIcon;
	}
}
