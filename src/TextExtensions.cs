/*
 * Extension helpers for Unity UI and TextMeshPro text: setting text through LocalizationManager by
 * key, and reading layout facts from TMP's last generated text info.
 */
using UnityEngine;
using UnityEngine.UI;

public static class TextExtensions {

	public static void SetLocalizedText(this Text self, string text) {
		// The text argument is a lookup key; getLocalizationSource returns null, so error logs
		// name no source.
		self.text = LocalizationManager.GetLocalizedText(text,getLocalizationSource(self.gameObject));
	}

	public static void SetLocalizedText (this TMPro.TMP_Text self, string text)
	{
		self.text = LocalizationManager.GetLocalizedText(text, getLocalizationSource(self.gameObject));
	}
	
	public static Vector2 LastCharacterLowerRightCorner(this TMPro.TMP_Text self) {

		var textInfo = self.textInfo;

		TMPro.TMP_CharacterInfo charInfo = new TMPro.TMP_CharacterInfo ();
		bool foundChar = false;

		// Scans backward for the last visible character; with none, or empty text, the result is
		// Vector2.zero.
		for (int i = textInfo.characterCount - 1 ; i >= 0 ; --i) {

			var c = textInfo.characterInfo [i];

			if (c.isVisible) {
				charInfo = c;
				foundChar = true;
				break;
			}
		}

		return foundChar ? (Vector2)charInfo.bottomRight : Vector2.zero;
	}

	public static int LineCount (this TMPro.TMP_Text self) {
		return self.textInfo.lineCount;
	}

	public static int LengthOfLastLine (this TMPro.TMP_Text self) {
		int length = 0;

		var textInfo = self.textInfo;
		// With zero lines lastLine is -1 and the count is 0; otherwise every character on that
		// line is counted, visible or not.
		int lastLine = textInfo.lineCount - 1;

		for (int i = 0; i < textInfo.characterCount ; ++i) {
			if (textInfo.characterInfo[i].lineNumber == lastLine) {
				length++; 
			}
		}

		return length;
	}

	private static string getLocalizationSource(GameObject go) {
		return null;
	}
}
