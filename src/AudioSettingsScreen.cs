/*
 * Shows four volume sliders (master, music, SFX, dialog), loads them from PlayerPrefs on a 0–100
 * scale, and forwards changes to OptionsValues. The sliders move in steps of VolumeIncrement, so a
 * slider position is the stored volume divided by the increment, and it is multiplied back before
 * being sent. _didOpen is set on the first FixedUpdate, so the values assigned in Start neither
 * play sounds nor write volumes.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class AudioSettingsScreen : ScreenState
{
    public Slider MasterVolumeSlider;

    public Slider MusicVolumeSlider;

    public Slider SfxVolumeSlider;

    public Slider DialogVolumeSlider;

    private bool _didOpen;

    /// <summary>
    /// The Dropdown limits the inspector value to volumeIncOptions, and each of those options
    /// divides 100 evenly.
    /// </summary>
    [Dropdown("volumeIncOptions")]
    public int VolumeIncrement = 2;

    private int[] volumeIncOptions = new int[6] { 1, 2, 4, 5, 10, 20 };

    private void Start()
    {
        setupSliderWithValue(MasterVolumeSlider, PlayerPrefs.GetInt("VOLUME_MASTER", 100));
        setupSliderWithValue(MusicVolumeSlider, PlayerPrefs.GetInt("VOLUME_MUSIC", 100));
        setupSliderWithValue(SfxVolumeSlider, PlayerPrefs.GetInt("VOLUME_SFX", 100));
        setupSliderWithValue(DialogVolumeSlider, PlayerPrefs.GetInt("VOLUME_DIALOG", 100));
    }

    /// <summary>
    /// Uses integer division. With VolumeIncrement 2, the maximum is 50 and a stored 75 becomes 37,
    /// which reads back as 74; any value between steps rounds down.
    /// </summary>
    private void setupSliderWithValue(Slider slider, int value)
    {
        slider.minValue = 0f;
        slider.maxValue = 100 / VolumeIncrement;
        slider.value = value / VolumeIncrement;
    }

    /// <summary>
    /// Ignored until _didOpen is set. After that, the slider step times the increment gives the
    /// 0–100 volume, for example 37 * 2 = 74. The other three handlers work the same way.
    /// </summary>
    public void Changed_MasterVolume()
    {
        if (_didOpen)
        {
            MenuAudioSfxHelper.PlaySettingChanged();
            OptionsValues.ChangeMasterVolume(Mathf.RoundToInt(MasterVolumeSlider.value * VolumeIncrement));
        }
    }

    public void Changed_MusicVolume()
    {
        if (_didOpen)
        {
            MenuAudioSfxHelper.PlaySettingChanged();
            OptionsValues.ChangeMusicVolume(Mathf.RoundToInt(MusicVolumeSlider.value * VolumeIncrement));
        }
    }

    public void Changed_SfxVolume()
    {
        if (_didOpen)
        {
            MenuAudioSfxHelper.PlaySettingChanged();
            OptionsValues.ChangeSfxVolume(Mathf.RoundToInt(SfxVolumeSlider.value * VolumeIncrement));
        }
    }

    public void Changed_DialogVolume()
    {
        if (_didOpen)
        {
            MenuAudioSfxHelper.PlaySettingChanged();
            OptionsValues.ChangeDialogVolume(Mathf.RoundToInt(DialogVolumeSlider.value * VolumeIncrement));
        }
    }

    public void Click_Back()
    {
        PopScreen();
    }

    public override void PopScreen()
    {
        MenuAudioSfxHelper.PlaySettingsMenuDismissed();
        base.PopScreen();
    }

    /// <summary>
    /// The flag turns on at the first physics step, which Unity runs after Start has set up the
    /// sliders.
    /// </summary>
    private void FixedUpdate()
    {
        if (!_didOpen)
        {
            _didOpen = true;
        }
    }
}
