/*
 * Displays a readable sign in a screen that pauses the game under READABLE from Awake until its
 * close animation ends. OnRead copies text, alignment, font, size, colour and background from a
 * ReadEvent. Gamepad input stays off until the open animation's callback. PopScreen only starts
 * the close animation, and the close callback resumes and then really pops the screen. FixedUpdate
 * shrinks the font once if the text block turns out too tall.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ReadSignScreen : ScreenState {

	public float MaxHeight = 330.0f;
	public float SmallTextSizeMultiplier = 0.8f;

	public TextMeshProUGUI ReadableText;
	public Image BGImage;
	public Sprite DefaultBGSprite;

	public RectTransform CheckHeightTransform;

	public Animator PanelAnimator;
	public string CloseAnimation;

	public const string PAUSE_TAG = "READABLE";

	private int _initialized = 0;

	protected override void Awake() {
		base.Awake();

		var gamepadNav = GetComponent<GamepadUINavigation>();
		gamepadNav.enabled = false; // turn on when animation is done

		PauseController.UserPause(PAUSE_TAG);
	}

	public void OnRead(EventNotifier.Event e) {
		var rEvent = e as ReadEvent;

		ReadableText.SetLocalizedText(rEvent.Text.text);
		ReadableText.alignment = ConvertToTMPAlignment(rEvent.Text.alignment);
		if (rEvent.FontCollection != null)
		{
			ReadableText.font = rEvent.FontCollection.GetCurrentTMPFont();
		}
		ReadableText.fontSize = rEvent.Text.fontSize;
		ReadableText.color = rEvent.FontColor;
		// Falls back to DefaultBGSprite when the event has none.
		BGImage.sprite = rEvent.BGSprite != null ? rEvent.BGSprite : DefaultBGSprite;

		// Unlocks the achievement on the first sign read after it is still locked.
		if (!AchievementManager.CheckAchievementUnlocked("INTERACT_READABLE"))
		{
			AchievementManager.UnlockAchievement("INTERACT_READABLE");
		}
	}

	public override void PopScreen() {
		PanelAnimator.Play(CloseAnimation);
	}

	private void OnOpenAnimDone() {
		var gamepadNav = GetComponent<GamepadUINavigation>();
		gamepadNav.enabled = true; // enable input now that animation is done
	}

	private void OnCloseAnimDone() {
		PauseController.UserResume(PAUSE_TAG);
		base.PopScreen();
	}

	private void onClose() {
		PauseController.UserResume(PAUSE_TAG);
	}

	public void Click_Ok() {
		PopScreen();
	}

	/// <summary>
	/// Maps TextAnchor values to TextMeshPro alignment; anything else becomes Center.
	/// </summary>
	private static TextAlignmentOptions ConvertToTMPAlignment(TextAnchor alignment)
	{
		switch (alignment)
		{
			case TextAnchor.LowerLeft: return TextAlignmentOptions.BottomLeft;
			case TextAnchor.LowerCenter: return TextAlignmentOptions.Bottom;
			case TextAnchor.LowerRight: return TextAlignmentOptions.BottomRight;
			case TextAnchor.MiddleLeft: return TextAlignmentOptions.Left;
			case TextAnchor.MiddleCenter: return TextAlignmentOptions.Center;
			case TextAnchor.MiddleRight: return TextAlignmentOptions.Right;
			case TextAnchor.UpperLeft: return TextAlignmentOptions.TopLeft;
			case TextAnchor.UpperCenter: return TextAlignmentOptions.Top;
			case TextAnchor.UpperRight: return TextAlignmentOptions.TopRight;
			default: return TextAlignmentOptions.Center;
		}
	}

	/// <summary>
	/// Counts two fixed steps and, on the second only, compares CheckHeightTransform's height with
	/// MaxHeight, scaling the font once: size 40 with the 0.8 multiplier becomes 32.
	/// </summary>
	private void FixedUpdate() {
		if (_initialized < 2) {
			_initialized++;

			if (_initialized == 2 && CheckHeightTransform.sizeDelta.y > MaxHeight) {
				ReadableText.fontSize = Mathf.RoundToInt(ReadableText.fontSize * SmallTextSizeMultiplier);
			}
		}
	}
}
