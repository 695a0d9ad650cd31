/*
 * Event payload carrying a readable panel's text and look, sent under the name "readable".
 */
using UnityEngine;
using UnityEngine.UI;

public class ReadEvent : EventNotifier.Event
{
	public const string NAME = "readable";

	public Text Text;
	public Sprite BGSprite;
	public Color FontColor;
	public bool UseOutline;
	public LocaleFontVariantCollection FontCollection;

	public ReadEvent(Text text, Sprite bgSprite, Color fontColor, bool useOutline, LocaleFontVariantCollection fontCollection)
	{
		Name = NAME;
		Text = text;
		BGSprite = bgSprite;
		FontColor = fontColor;
		UseOutline = useOutline;
		FontCollection = fontCollection;
	}
}
