/*
 * Shows the input icon for ActionName and animates it between its up and pressed sprites.
 * Configure looks up the sprite pair, falling back to the unknown visual, optionally resizes and
 * offsets the image, and starts the animation. Update then either flips the sprites every half
 * second or follows whether the action's button is held. Nothing animates until Configure has run.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class ControlsImage : ControlsVisual, IPausable
{
    public Image IconImage;

    public bool ConfigureOnStart;

    public bool SetNativeSize;

    [ShowIf("SetNativeSize")]
    public float NativeSizeScale = 1f;

    [ShowIf("SetNativeSize")]
    public bool UseSizeInsteadOfScale;

    [ShowIf("SetNativeSize")]
    public float OffsetFromNativeDiff = 0.16f;

    [ShowIf("SetNativeSize")]
    public int OffsetFromNativeDir = -1;

    public UITMPTagParser.AnimationType Animation = UITMPTagParser.AnimationType.Timed;

    private bool _showing;

    private float _t;

    private Sprite _upSprite;

    private Sprite _downSprite;

    private bool _pressed;

	/// <summary>
	/// Set by Configure; OnUserPress animation does nothing while it is empty.
	/// </summary>
	private string _inputKey;

	private void Start()
	{
		if (ConfigureOnStart)
		{
			Configure();
		}
	}

	public override void Configure(bool usingController)
	{
		if (IconImage == null)
		{
			IconImage = GetComponent<Image>();
		}
		// The lookup uses only ActionName, so usingController does not change the sprites chosen
		// here.
		InputVisualData input = InputHelper.GetVisualForInput(ActionName);
		_inputKey = ActionName;
		if (input == null)
		{
			input = InputHelper.GetUnknownVisual();
		}
		_upSprite = input.sprite;
		_downSprite = input.pressedSprite;
		// Keeps the pressed sprite if the button was already held when reconfigured in OnUserPress
		// mode.
		IconImage.sprite = ((Animation == UITMPTagParser.AnimationType.OnUserPress && _pressed) ? _downSprite : _upSprite);
		if (SetNativeSize)
		{
			RectTransform component = base.transform as RectTransform;
			IconImage.SetNativeSize();
			component.ForceUpdateRectTransforms();
			if (UseSizeInsteadOfScale)
			{
				component.sizeDelta = new Vector2(component.sizeDelta.x * NativeSizeScale, component.sizeDelta.y * NativeSizeScale);
			}
			else
			{
				IconImage.transform.SetScaleXY(NativeSizeScale);
			}
			// Shifts the icon sideways by half the scaled width less the diff, signed by
			// direction. For example, width 32, diff 0.16, scale 1 and dir -1 give (32 - 0.16) * 1
			// / 2 * -1 = -15.92.
			IconImage.transform.SetLocalX((component.sizeDelta.x - OffsetFromNativeDiff) * NativeSizeScale / 2f * OffsetFromNativeDir);
		}
		_t = 0f;
		_showing = true;
	}

    private void Update()
    {
        if (!_showing)
        {
            return;
        }
        switch (Animation)
        {
            case UITMPTagParser.AnimationType.Timed:
                // Uses scaled time, so the blinking stops while timeScale is 0.
                _t += Time.deltaTime;
                if (_t > 0.5f)
                {
                    _t = 0f;
                    IconImage.sprite = ((IconImage.sprite == _upSprite) ? _downSprite : _upSprite);
                }
                break;
            case UITMPTagParser.AnimationType.OnUserPress:
                {
                    if (_inputKey.IsEmpty())
                    {
                        break;
                    }
                    bool buttonHeld = InputHelper.GetButtonHeld(_inputKey);
                    // Swaps the sprite only when the held state changes.
                    if (_pressed && !buttonHeld)
                    {
                        _pressed = false;
                        IconImage.sprite = _upSprite;
                    }
                    else if (!_pressed && buttonHeld)
                    {
                        _pressed = true;
                        IconImage.sprite = _downSprite;
                    }
                    break;
                }
            default:
                break;
        }
    }

	/// <summary>
	/// Parameterless overload used by ConfigureOnStart; the true it passes is not used by this
	/// class's lookup.
	/// </summary>
	public void Configure()
	{
		Configure(usingController: true);
	}
}
