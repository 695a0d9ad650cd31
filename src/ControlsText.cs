/*
 * Builds an instruction line for ActionName, by default Press "key" to ____. It localizes the
 * prefix and suffix and wraps the key name in the keyboard or controller delimiters.
 */
using UnityEngine;

public class ControlsText : ControlsVisual
{
	public string Prefix = "Press ";

	public string Suffix = " to ____";

	public string KeyboardPrefix = "\"";

	public string KeyboardSuffix = "\"";

	public string ControllerPrefix = "(";

	public string ControllerSuffix = ")";

	public UnityEngine.UI.Text Text;

	public override void Configure(bool usingController)
	{
		string localizedText = LocalizationManager.GetLocalizedText(Prefix, getSource());
		string localizedText2 = LocalizationManager.GetLocalizedText(Suffix, getSource());
		if (usingController)
		{
			// Only Prefix and Suffix are localized; the delimiters and key name are inserted as
			// they are.
			Text.text = localizedText + ControllerPrefix + InputHelper.GetKeyName(ActionName, usingController: true) + ControllerSuffix + localizedText2;
		}
		else
		{
			Text.text = localizedText + KeyboardPrefix + InputHelper.GetKeyName(ActionName, false) + KeyboardSuffix + localizedText2;
		}
	}

	private string getSource()
	{
		return null;
	}
}
