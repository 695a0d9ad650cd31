using UnityEngine;

/// <summary>
/// Sent by OptionsValues after a setting changes. OptionName is the setting's PlayerPrefs key.
/// </summary>
public class OptionsValueChangedEvent : EventNotifier.Event
{
	public const string NAME = "OPTION";

	public string OptionName;

	public OptionsValueChangedEvent(string optionName) : base(NAME)
	{
		OptionName = optionName;
	}
}
