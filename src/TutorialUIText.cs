/*
 * Tutorial element that also carries text: after Show activates and places it, the UITMPTagParser
 * found in Awake receives the text and is configured.
 */
using UnityEngine;

public class TutorialUIText : TutorialUIElement
{
	private UITMPTagParser _tmpParser;

	protected override void Awake()
	{
		base.Awake();
		_tmpParser = GetComponent<UITMPTagParser>();
    }
	
	public void ShowWithText(string text, Vector2 position, Vector2 size)
	{
		Show(position, size);
		_tmpParser.SetText(text);
		_tmpParser.Configure();
	}
}
