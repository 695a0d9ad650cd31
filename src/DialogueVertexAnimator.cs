using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

/// <summary>
/// Reveals dialogue on a TMP_Text one character at a time. Dialogue text may hold commands and
/// icon tags, written &lt;pause=0.5&gt;, &lt;speed=2&gt; and &lt;icon=ActionName&gt;; any other tag
/// is left for TMP's rich text.
/// </summary>
public class DialogueVertexAnimator {
	public const float CHARACTERS_PER_SECOND = 30f;

	private static readonly Regex COMMAND_TAG = new Regex("<(pause|speed|icon)=([^>]*)>");
	private static readonly Regex ICON_TAG = new Regex("<icon=([^>]*)>");

	public bool textAnimating;

	private readonly TMP_Text _text;
	private readonly RectTransform _rectTransform;
	private readonly bool _fitInCameraView;
	private readonly Vector3 _homePosition;
	private readonly Vector3[] _corners = new Vector3[4];
	private bool _skip;

	/// <summary>
	/// The owner runs the coroutines; it is kept for the caller's StartCoroutine and not used here.
	/// With fitInCameraView, each message moves the box back inside the main camera's view,
	/// starting from its position at construction.
	/// </summary>
	public DialogueVertexAnimator(TMP_Text text, RectTransform rectTransform, MonoBehaviour owner, bool fitInCameraView) {
		_text = text;
		_rectTransform = rectTransform;
		_fitInCameraView = fitInCameraView;
		_homePosition = rectTransform.localPosition;
	}

	/// <summary>
	/// Removes the commands from message and turns icon tags into TMP sprites. Each command and
	/// icon is returned, in order, at its index in cleaned.
	/// </summary>
	public List<DialogueCommand> ProcessInputString(string message, out string cleaned) {
		List<DialogueCommand> commands = new List<DialogueCommand>();
		StringBuilder result = new StringBuilder();
		int copied = 0;
		foreach (Match match in COMMAND_TAG.Matches(message)) {
			result.Append(message, copied, match.Index - copied);
			copied = match.Index + match.Length;
			DialogueCommand command = new DialogueCommand();
			command.Position = result.Length;
			command.StringValue = match.Groups[2].Value;
			switch (match.Groups[1].Value) {
				case "pause":
					command.Type = DialogueCommand.CommandType.Pause;
					break;
				case "speed":
					command.Type = DialogueCommand.CommandType.Speed;
					break;
				default:
					command.Type = DialogueCommand.CommandType.Icon;
					result.Append(iconMarkup(command.StringValue, 100f, false, 0f));
					break;
			}
			float.TryParse(command.StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out command.FloatValue);
			commands.Add(command);
		}
		result.Append(message, copied, message.Length - copied);
		cleaned = result.ToString();
		return commands;
	}

	/// <summary>
	/// Shows text with no character visible, then reveals one character after another at
	/// CHARACTERS_PER_SECOND times the current speed, in scaled time. Commands apply when the
	/// reveal reaches their position; the voice plays on each visible non-space character.
	/// SkipToEndOfCurrentMessage shows the rest at once. onFinish runs when all is shown.
	/// </summary>
	public IEnumerator AnimateTextIn(List<DialogueCommand> commands, string text, AudioClip voice, float volume, Action onFinish) {
		textAnimating = true;
		_skip = false;
		_text.text = text;
		_text.maxVisibleCharacters = 0;
		_text.ForceMeshUpdate();
		if (_fitInCameraView) {
			fitInCameraView();
		}
		TMP_TextInfo info = _text.textInfo;
		float secondsPerCharacter = 1f / CHARACTERS_PER_SECOND;
		float wait = 0f;
		int next = 0;
		for (int i = 0; i < info.characterCount && !_skip; i++) {
			// Command positions are indexes in the text, which also holds TMP's own tags; the
			// character info maps each visible character back to its index there.
			int index = info.characterInfo[i].index;
			for (; next < commands.Count && commands[next].Position <= index; next++) {
				DialogueCommand command = commands[next];
				if (command.Type == DialogueCommand.CommandType.Pause) {
					wait += command.FloatValue;
				} else if (command.Type == DialogueCommand.CommandType.Speed && command.FloatValue > 0f) {
					secondsPerCharacter = 1f / (CHARACTERS_PER_SECOND * command.FloatValue);
				}
			}
			// A frame longer than the wait carries the overshoot, so fast text still keeps pace.
			while (wait > 0f && !_skip) {
				yield return null;
				wait -= Time.deltaTime;
			}
			_text.maxVisibleCharacters = i + 1;
			if (voice != null && !char.IsWhiteSpace(info.characterInfo[i].character)) {
				AudioSfxController.Play2dSfx(voice, volume * PlayerPrefs.GetInt("VOLUME_DIALOG", 100) / 100f, AudioSfxController.SfxType.Unique);
			}
			wait += secondsPerCharacter;
		}
		_text.maxVisibleCharacters = info.characterCount;
		textAnimating = false;
		if (onFinish != null) {
			onFinish();
		}
	}

	public void SkipToEndOfCurrentMessage() {
		_skip = textAnimating;
	}

	/// <summary>
	/// The action name in the first icon tag of text, or null when it has none.
	/// </summary>
	public static string GetFirstIconName(string text) {
		Match match = ICON_TAG.Match(text ?? "");
		return match.Success ? match.Groups[1].Value : null;
	}

	/// <summary>
	/// Turns every icon tag into a TMP sprite of the action's input on the device in use, scaled to
	/// iconSizeMult percent and raised by vOffset em. tagHighlight picks the pressed sprite.
	/// </summary>
	public static string ReplaceIconTags(string text, float iconSizeMult, bool tagHighlight, float vOffset) {
		return ICON_TAG.Replace(text, match => iconMarkup(match.Groups[1].Value, iconSizeMult, tagHighlight, vOffset));
	}

	/// <summary>
	/// Without a visual for the action, its key name is shown as text.
	/// </summary>
	private static string iconMarkup(string actionName, float sizePercent, bool pressed, float vOffset) {
		InputVisualData visual = InputHelper.GetVisualForInput(actionName);
		if (visual == null) {
			return InputHelper.GetKeyName(actionName, InputHelper.IsUsingController);
		}
		return string.Format(CultureInfo.InvariantCulture, "<size={0}%><voffset={1}em><sprite={2}></voffset></size>",
			sizePercent, vOffset, pressed ? visual.pressedSpriteIndex : visual.spriteIndex);
	}

	/// <summary>
	/// Shifts the box by the least amount that puts its rect inside the main camera's view.
	/// </summary>
	private void fitInCameraView() {
		_rectTransform.localPosition = _homePosition;
		Camera cam = Camera.main;
		if (cam == null) {
			return;
		}
		Rect rect = _rectTransform.GetWorldRect(_corners);
		Vector3 viewMin = cam.ViewportToWorldPoint(Vector3.zero);
		Vector3 viewMax = cam.ViewportToWorldPoint(Vector3.one);
		_rectTransform.position += new Vector3(overflow(rect.xMin, rect.xMax, viewMin.x, viewMax.x), overflow(rect.yMin, rect.yMax, viewMin.y, viewMax.y), 0f);
	}

	private static float overflow(float min, float max, float viewMin, float viewMax) {
		if (min < viewMin) {
			return viewMin - min;
		}
		return max > viewMax ? viewMax - max : 0f;
	}
}
