/*
 * Replaces a text label with an animated input icon when the label names a known axis. initialize
 * matches the label against AxisIconMaps, shows the matching sprite and starts a timer.
 * FixedUpdate advances that timer, and onAnim alternates the normal and pressed sprites. If there
 * is no match or no sprite, the text is shown instead.
 */
using System.Collections;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class KeybindCalibrationButtonHelper : MonoBehaviour
{
	public float AnimDuration = 0.75f;

	[System.Serializable]
	public struct AxisIconMap
	{
		public string AxisName;
		public InputVisualData Icons;
	}

	public Image UIImage;
	public Text BackupText;
	public bool DelayedInitialization;
	public bool SetSpriteSize = true;
	[ShowIf("SetSpriteSize")]
	public float SizeMult = 1;

	public AxisIconMap[] AxisIconMaps;

	
	private bool _initialized;
	private Timer _animTimer;
	private InputVisualData _icons;
	private bool _animTogglePressed;

	void Start()
	{
		if (DelayedInitialization)
		{
			StartCoroutine(InitializationUpdate());
		}
		else
		{
			initialize();
		}
	}

	private IEnumerator InitializationUpdate()
	{
		// Waits 0.01 s with a pausable wait before initializing. StopAllCoroutines then ends this
		// and any other coroutine on the component.
		yield return PausableWait.WaitForSecondsPausable(this, 0.01f, true);
		initialize();
		StopAllCoroutines();
	}

	void initialize()
	{
		_initialized = true;

		// The match ignores case and spaces, so "Left Stick" matches "leftstick". Only the first
		// matching entry is used.
		string text = BackupText.text.ToLowerInvariant().Replace(" ", "");

		for (int i = 0; i < AxisIconMaps.Length; ++i)
		{
			if (text == AxisIconMaps[i].AxisName.ToLowerInvariant().Replace(" ", ""))
			{
				if (AxisIconMaps[i].Icons != null && AxisIconMaps[i].Icons.sprite != null)
				{
					_icons = AxisIconMaps[i].Icons;
					setSprite(AxisIconMaps[i].Icons.sprite);

					// Initializing again restarts the existing timer instead of creating a second
					// one.
					if (_animTimer == null)
					{
						_animTimer = new Timer(AnimDuration, true, true, onAnim);
					}
					else
					{
						_animTimer.resetAndStart();
					}
				}
				else
				{
					setEmpty();
				}
				return;
			}
		}
		setEmpty();
	}

	private void setEmpty()
	{
		UIImage.sprite = null;
		UIImage.enabled = false;
		BackupText.enabled = true;
	}

	private void setSprite(Sprite sprite)
	{
		BackupText.enabled = false;
		UIImage.enabled = true;
		UIImage.sprite = sprite;
		if (SetSpriteSize)
		{
			// The image takes the sprite's pixel size times SizeMult; a 32x32 sprite with 1.5
			// becomes 48x48.
			UIImage.rectTransform.sizeDelta = new Vector2(sprite.rect.width * SizeMult, sprite.rect.height * SizeMult);
		}
	}

	private void FixedUpdate()
	{
		if (_initialized && _animTimer != null)
		{
			_animTimer.update();
		}
	}

	private void onAnim()
	{
		if (UIImage.enabled)
		{
			// Alternates on each timer call: either the base sprite is restored through setSprite,
			// which also resizes, or the pressed sprite is set without resizing. The flag flips
			// even when there is no pressed sprite.
			if (_animTogglePressed)
			{
				setSprite(_icons.sprite);
			}
			else if (_icons.pressedSprite != null)
			{
				UIImage.sprite = _icons.pressedSprite;
			}
			_animTogglePressed = !_animTogglePressed;
		}
	}
}
