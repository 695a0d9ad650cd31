/*
 * Shows one piece of NPC or loot text on a TextMeshPro component and reports when a speaker starts
 * and stops talking through GlobalEvents. DisplayText localizes the text and picks colour, font,
 * voice clip and volume from the voice type. It then arms either the duration timer or the loot
 * fade and fires the talking-began event. Finally it either hands the text to Begin, which types
 * it out through a DialogueVertexAnimator coroutine, or writes it at once. When typing finishes,
 * the callback may show a flashing advance button and sends the talking-ended event after a short
 * delay. Clear can be called by the timer, by the finished loot fade or from outside, and it
 * resets the text, flags, button and any pending end-of-talk wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using NaughtyAttributes;

public class Text_manager : MonoBehaviour, IPausable
{
	/// <summary>
	/// True from DisplayText until Clear runs.
	/// </summary>
	public bool IsBeingUsed { get { return isBeingUsed; } }
	private bool isBeingUsed;
	
	/// <summary>
	/// Reads the animator built in Awake, so it is only valid after Awake.
	/// </summary>
	public bool IsAnimating { get { return dialogueUtility.textAnimating; } }

	/// <summary>
	/// When set, DisplayText applies the voice type's font through UITextLocalizer, falling back to
	/// DefaultFontData. Otherwise only the voice type's font size is applied.
	/// </summary>
	public bool UseVoiceTypeFont;
	[ShowIf(nameof(UseVoiceTypeFont))]
	public LocaleFontVariantCollection DefaultFontData;
	public AudioClip defaultVoice;
	public float defaultVolume = 1f;
	public Image advanceButtonImage;
	public RectTransform advanceButtonRectT;
	public Sprite DefaultUnpressedSprite;
	public Sprite DefaultPressedSprite;
	/// <summary>
	/// Set by DisplayText to the voice type's NPCName, or to an empty string when there is no voice
	/// type. Clear sets it back to null.
	/// </summary>
	[NonSerialized]
	public string currentNPCName;

	/// <summary>
	/// True while FixedUpdate is raising and fading the text; DisplayText with loot and FadeOut
	/// both set it.
	/// </summary>
	public bool IsLootVoice { get { return is_loot_voice; } }
	
	private TMP_Text _textComponent;
	private UITextLocalizer _textLocalizer;
	private RectTransform _textComponentRectT;
	/// <summary>
	/// Advanced only while useTimer is set; its callback is Clear.
	/// </summary>
	private Timer _durationTimer;
	private bool useTimer = false;
	/// <summary>
	/// Alpha of the fading loot text. DisplayText resets it to 1, and FixedUpdate lowers it by
	/// _fadeSpeed per second.
	/// </summary>
	private float transparency;
	private Color current;
	private bool is_loot_voice;
	private float _fadeSpeed;

	private const float DEFAULT_FADE_SPEED = 0.8f;

	public bool FitInCameraView = true;
	public bool WorldSpace = true;
	private DialogueVertexAnimator dialogueUtility;

	/// <summary>
	/// Offset added to the lower-right corner of the last character when placing the advance
	/// button.
	/// </summary>
	public Vector3 advanceButtonPosAdjust = new Vector3(0.35f, -0.3f, 0);

	Coroutine waitToEndTalkingRoutine;
	/// <summary>
	/// Voice type whose began event has fired and whose ended event has not. FireTalkingEndedEvent
	/// nulls it, so the ended event goes out at most once per began event.
	/// </summary>
	NPCVoiceType currentVoiceType;

	const float TALK_ANIM_STOP_DELAY = 0.75f;
	const float DEFAULT_END_TALKING_WAIT = 1.65f;

	/// <summary>
	/// The typing coroutine. It is stopped before each Begin and in ClearText, so two messages
	/// never type over each other.
	/// </summary>
	Coroutine typeRoutine;

	void Awake()
	{
		_textComponent = GetComponent<TMP_Text>();
		_textComponentRectT = GetComponent<RectTransform>();
		// Created with Clear as its callback; DisplayText resets it to the real duration before
		// each start.
		_durationTimer = new Timer(1, false, false, Clear);
		_textComponent.text = "";

		// FitInCameraView is passed by value here, so changing it after Awake does not reach this
		// animator.
		dialogueUtility = new DialogueVertexAnimator(
				_textComponent,
				(RectTransform)transform,
				this,
				FitInCameraView);
	}
	
	void FixedUpdate()
    {
        // The timer counts fixed steps, and only while useTimer is set. Loot text and non-positive
        // durations therefore never time out here.
        if (useTimer) _durationTimer.update();

        if (is_loot_voice)
        {
            if (transparency > 0)
            {
                // The rise per step is transparency squared over 20, so the text climbs fast at
                // first and slows as it fades. For example, alpha 1 moves it 0.05 units per step
                // and alpha 0.5 moves it 0.0125.
                transform.SetPosition2D(transform.position.x, transform.position.y + transparency * transparency / 20);
                Color prev = _textComponent.color;
                prev.a = transparency;
                _textComponent.color = prev;
                transparency -= Time.fixedDeltaTime * _fadeSpeed;
            }
            else
            {
                // Once alpha reaches zero, the loot text is cleared and is_loot_voice drops, which
                // stops this branch.
                Clear();
            }
        }
    }

	public void SkipToEndOfCurrentMessage()
	{
		dialogueUtility.SkipToEndOfCurrentMessage();
	}

	public void Clear()
	{
		isBeingUsed = false;
		ClearText();
		is_loot_voice = false;
		currentNPCName = null;

		if (advanceButtonImage != null)
		{
			advanceButtonImage.enabled = false;
			// The flash coroutine is only ever started when an image exists, so it is stopped
			// under the same check.
			this.EnsureCoroutineStopped(ref flashRoutine);
		}
		
		// A pending delayed end-of-talk is cancelled here; if a voice is still current, its ended
		// event is sent right away below instead.
		this.EnsureCoroutineStopped(ref waitToEndTalkingRoutine);

		if (currentVoiceType != null)
		{
			FireTalkingEndedEvent(currentVoiceType);
		}
	}

	void WaitToEndTalking(float waitTime, NPCVoiceType voiceType)
	{
		waitToEndTalkingRoutine = StartCoroutine(_waitToEndTalking(waitTime, voiceType));
	}

	/// <summary>
	/// Counts scaled Time.deltaTime, so the wait stands still while the time scale is zero.
	/// </summary>
	IEnumerator _waitToEndTalking(float waitTime, NPCVoiceType voiceType)
	{
		float elapsedTime = 0;

		while (elapsedTime < waitTime)
		{
			elapsedTime += Time.deltaTime;
			yield return null;
		}

		FireTalkingEndedEvent(voiceType);
		waitToEndTalkingRoutine = null;
	}

	void FireTalkingBeganEvent(NPCVoiceType voiceType)
	{
		// Voice types that are null or set to ignore the talking animation send no event, but they
		// still become currentVoiceType.
		if (voiceType != null && !voiceType.IgnoreTalkingAnimation)
		{
			GlobalEvents.SendEvent(new TalkingBeganEvent(voiceType.NPCName), false);
		}

		currentVoiceType = voiceType;
	}

	void FireTalkingEndedEvent(NPCVoiceType voiceType)
	{
		if (voiceType != null && !voiceType.IgnoreTalkingAnimation)
		{
			GlobalEvents.SendEvent(new TalkingEndedEvent(voiceType.NPCName), true);
		}

		currentVoiceType = null;
	}
	
	void ClearText()
	{
		_textComponent.text = "";
		this.EnsureCoroutineStopped(ref typeRoutine);
	}
	
	/// <summary>
	/// Switches the current text to the rising loot fade at the given alpha-per-second speed.
	/// Transparency is not reset, so the fade continues from the present alpha.
	/// </summary>
	public void FadeOut(float speed)
	{
		is_loot_voice = true;
		_fadeSpeed = speed;
	}

	public void DisplayText(string text, float duration, bool animateText, bool loot, bool preLocalized, NPCVoiceType voiceType, Action onFinish = null)
	{
		isBeingUsed = true;
		// An empty string here marks text without a voice type, which is distinct from the null
		// that Clear leaves.
		currentNPCName = voiceType != null ? voiceType.NPCName : "";

		if (!preLocalized)
		{
			// Unless preLocalized, the text is treated as a localization key; getSource returns
			// null for every voice type.
			text = LocalizationManager.GetLocalizedText(text, getSource(voiceType));
		}
		
		AudioClip voiceSfx = defaultVoice;

        float voiceSfxVolume = defaultVolume;
		
		if (voiceType != null)
		{
			_textComponent.color = voiceType.TextColor;
			voiceSfx = voiceType.VoiceSfx;
			voiceSfxVolume = voiceType.VoiceSfxVolume;

			// Use the font data for this text when a voice type is specified
			if (UseVoiceTypeFont)
			{
				// The localizer is looked up on first use and cached, and it must sit on the same
				// object as the text component.
				if (_textLocalizer == null)
				{
					_textLocalizer = _textComponent.GetComponent<UITextLocalizer>();
				}

				if (voiceType.OverrideFontData != null)
				{
					_textLocalizer.ConfigureForFontVariantCollection(
						voiceType.OverrideFontData,
						voiceType.fontSize);
				}
				else
				{
					_textLocalizer.ConfigureForFontVariantCollection(
						DefaultFontData,
						voiceType.fontSize);
				}
			}
			else
			{
				_textComponent.fontSize = voiceType.fontSize;
			}
		}
		else if (loot)
		{
			_textComponent.color = new Color(255, 255, 255, 1);
		}

		// The timer runs only for a positive duration on non-loot text. Loot text ends through the
		// fade instead, and zero or negative durations stay until Clear.
		if (duration > 0 && !loot)
		{
			useTimer = true;
			_durationTimer.reset(duration);
			_durationTimer.start();
		}
		else { useTimer = false; }

		is_loot_voice = loot;

		// This is only read while the text is loot. For example, a duration of 2 gives 0.5 alpha
		// per second, so the fade from 1 to 0 takes 2 seconds.
		_fadeSpeed = 1f / duration;

		transparency = 1;

		// The began event fires before any text appears; in the non-animated branch the ended
		// event follows immediately.
		FireTalkingBeganEvent(voiceType);

		if (animateText)
		{
			// The advance button is requested only when no timer will clear the text on its own.
			Begin(text, voiceSfx, voiceSfxVolume, !useTimer, voiceType, onFinish);
		}
		else
		{
			// Stops any typing still running from an earlier message so it cannot overwrite this
			// text.
			ClearText();
			_textComponent.text = text;
			FireTalkingEndedEvent(voiceType);
		}
	}

	string getSource(NPCVoiceType voiceType)
	{
		return null;
	}
	
	public void Begin(string text, AudioClip voice_sound, float volume_voice, bool showAdvanceButton, NPCVoiceType voiceType, Action _externalOnFinish)
	{
		// Preprocess the text to handle any special event sequences
		string cleanedString;
		// Returns the parsed commands and, through the out parameter, the string that is actually
		// typed.
		List<DialogueCommand> commands = dialogueUtility.ProcessInputString(text, out cleanedString);

		// Only one typing coroutine may run at a time.
		this.EnsureCoroutineStopped(ref typeRoutine);
		typeRoutine = StartCoroutine(
			dialogueUtility.AnimateTextIn(
				commands,
				cleanedString,
				voice_sound,
				volume_voice,
				() =>
				{
					// This callback is handed to AnimateTextIn. It places the button, schedules
					// the ended event and then runs the caller's callback.
					if (showAdvanceButton && advanceButtonImage != null)
					{
						ShowAdvanceButton();
					}

					// The ended event follows 0.75 seconds later; a Clear inside that window
					// cancels the wait and sends it immediately.
					WaitToEndTalking(TALK_ANIM_STOP_DELAY, voiceType);
					
					if (_externalOnFinish != null)
					{
						_externalOnFinish();
					}
				}));
	}
	
	void ShowAdvanceButton()
	{
		if (WorldSpace)
		{
			// In world space, the corner is converted from the text's local space to a world
			// position before the offset is added.
			advanceButtonRectT.position = _textComponentRectT.TransformPoint(_textComponent.LastCharacterLowerRightCorner()) + advanceButtonPosAdjust;
		}
		else
		{
			// In UI space, the corner is added to the text's anchored position; the cast drops the
			// z of the offset.
			advanceButtonRectT.anchoredPosition = _textComponentRectT.anchoredPosition + _textComponent.LastCharacterLowerRightCorner() + (Vector2)advanceButtonPosAdjust;
		}

		// Uses the sprites bound to the UISubmit input when InputHelper has any, and the default
		// sprites otherwise.
		InputVisualData inputRefPair = InputHelper.GetVisualForInput("UISubmit");
		advanceButtonImage.enabled = true;
		if (inputRefPair != null)
		{
			flashRoutine = StartCoroutine(FlashAdvanceButton(inputRefPair.sprite, inputRefPair.pressedSprite));
		}
		else
		{
			flashRoutine = StartCoroutine(FlashAdvanceButton(DefaultUnpressedSprite, DefaultPressedSprite));
		}
	}

	Coroutine flashRoutine;

	const float AdvanceButtonAppearAnimDuration = 0.07f; // 4 frames at 60 FPS

	/// <summary>
	/// Grows the button from zero to full scale over 0.07 seconds, then swaps between the two
	/// sprites every half second. It does this until Clear stops flashRoutine.
	/// </summary>
	IEnumerator FlashAdvanceButton(Sprite sprite1, Sprite sprite2)
	{
		advanceButtonImage.sprite = sprite1;

		Vector3 startScale = Vector3.zero;
		Vector3 endScale = Vector3.one;

		float progress = 0.0f;
		float elapsedTime = 0.0f;

		// Ends on the first frame where progress passes 1. Lerp clamps, and the scale is set to
		// exactly one afterwards.
		while (progress <= 1)
		{
            // Use unscaled time because this routine continues after a text box finishes,
            // and the TimeEngine could also pause time while the player is pressing the
            // advance text button.
            elapsedTime += Time.unscaledDeltaTime;
            progress = elapsedTime / AdvanceButtonAppearAnimDuration;
			advanceButtonRectT.localScale = Vector3.Lerp(startScale, endScale, progress);
			yield return null;
		}

		advanceButtonRectT.localScale = endScale;

		// Never exits on its own; only stopping flashRoutine ends it.
		while (true)
		{
			advanceButtonImage.sprite = sprite1;
			elapsedTime = 0;
		
			while (elapsedTime <= 0.5f)
			{
                elapsedTime += Time.unscaledDeltaTime;
				yield return null;
			}
			
			advanceButtonImage.sprite = sprite2;
			elapsedTime = 0;
			
			while (elapsedTime <= 0.5f)
			{
                elapsedTime += Time.unscaledDeltaTime;
				yield return null;
			}
		}
	}
}
