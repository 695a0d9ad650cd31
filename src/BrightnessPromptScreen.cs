/*
 * A prompt where the player sets brightness on a slider before a game starts, with a reference
 * image or a pair of shapes previewing the level. Start loads the saved BRIGHT value (default 10)
 * into the slider. Later slider moves go through OptionsValues and refresh the preview, which
 * reads BRIGHT back from PlayerPrefs. Confirm turns off gamepad navigation, fires the start-game
 * animator trigger and calls BrightnessConfirmedCallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrightnessPromptScreen : AnimatedScreenState
{
    public enum ReferenceStyle
    {
        Image,
        Shape
    }

    public delegate void BrightnessConfirmedDelegate();

    public Slider BrightnessSlider;

    public int BrightnessIncrement = 1;

    public Animator OurAnimator;

    public float OurAnimatorSpeed = 1f;

    public Animator StartGameAnimator;

    public string StartGameTrigger = "close";

    public string AssistInfoText;

    public string AssistInfoConfirmText;

    public float AssistInfoFontSize = 18f;

    public ReferenceStyle RefStyle;

    public Image ReferenceImage;

    public Sprite[] ReferenceSprites;

    public Image DarkShapeReference;

    public Image LightShapeReference;

    public float MaxDarkColor = 0.2f;

    public float MaxLightColor = 0.2f;

    public BrightnessConfirmedDelegate BrightnessConfirmedCallback;

    private bool _setupDone;

    protected override void Start()
    {
        base.Start();
        if ((bool)OurAnimator)
        {
            OurAnimator.speed = OurAnimatorSpeed;
        }
        setupSliderWithValue(BrightnessSlider, PlayerPrefs.GetInt("BRIGHT", 10));
        // Set only after setup, so the slider assignment in setupSliderWithValue, which can raise
        // the change event, neither plays a sound nor writes brightness.
        _setupDone = true;
    }

    public override void PopScreen()
    {
        base.PopScreen();
        MenuAudioSfxHelper.PlaySettingsMenuDismissed();
    }

    public void Changed_Brightness()
    {
        if (_setupDone)
        {
            MenuAudioSfxHelper.PlaySettingChanged();
            OptionsValues.ChangeBrightness(Mathf.RoundToInt(BrightnessSlider.value * BrightnessIncrement));
            updateBrightnessRef();
        }
    }

    public void Click_Info()
    {
        ConfirmationPanelScreen obj = PushScreen("Confirmation Panel") as ConfirmationPanelScreen;
        obj.MessageText = AssistInfoText;
        obj.ConfirmButtonText = AssistInfoConfirmText;
        obj.messageText.fontSize = AssistInfoFontSize;
        // An empty callback, because the panel only shows information and its answer is ignored.
        obj.ResponseCallback = delegate
        {
        };
    }

    public void Click_Confirm()
    {
        GamepadNav.enabled = false;
        if ((bool)StartGameAnimator)
        {
            StartGameAnimator.SetTrigger(StartGameTrigger);
        }
        if (BrightnessConfirmedCallback != null)
        {
            BrightnessConfirmedCallback();
        }
    }

    private void setupSliderWithValue(Slider slider, int value)
    {
        slider.minValue = 0f;
        // The raw range is 0–20. With increment 1 the slider spans 0–20; with increment 2 it spans
        // 0–10, and a stored 15 becomes 7 by integer division.
        slider.maxValue = 20 / BrightnessIncrement;
        slider.value = value / BrightnessIncrement;
        updateBrightnessRef();
    }

    private void updateBrightnessRef()
    {
        ReferenceStyle refStyle = RefStyle;
        // Image goes to the else branch and Shape to this one; any other style leaves the preview
        // unchanged.
        if (refStyle != ReferenceStyle.Image)
        {
            if (refStyle != ReferenceStyle.Shape)
            {
                return;
            }
            // The level in slider steps is clamped to 0–10. The dark shape's grey is level/10 *
            // MaxDarkColor. The light shape's grey is 1 - MaxLightColor + level/10 *
            // MaxLightColor, capped at 1. With the defaults of 0.2, level 10 gives 0.2 and 1.0,
            // and level 0 gives black and 0.8.
            int num = Mathf.Clamp(Mathf.RoundToInt((float)PlayerPrefs.GetInt("BRIGHT", 10) / (float)BrightnessIncrement), 0, 10);
            float num2 = num / 10f * MaxDarkColor;
            Color black = Color.black;
            black.r = num2;
            black.g = num2;
            black.b = num2;
            DarkShapeReference.color = black;
            num2 = num / 10f * MaxLightColor;
            num2 = Mathf.Min(1f - MaxLightColor + num2, 1f);
            black.r = num2;
            black.g = num2;
            black.b = num2;
            LightShapeReference.color = black;
        }
        else
        {
            // The level picks a sprite by index, clamped to the last one, so every level past the
            // end of the array shows the final sprite.
            int num3 = Mathf.Clamp(Mathf.RoundToInt((float)PlayerPrefs.GetInt("BRIGHT", 10) / (float)BrightnessIncrement), 0, ReferenceSprites.Length - 1);
            ReferenceImage.sprite = ReferenceSprites[num3];
        }
    }
}
