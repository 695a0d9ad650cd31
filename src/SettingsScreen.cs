/*
 * Top-level settings menu. Each Click_ handler opens a named sub-screen through
 * OpenSettingsScreen, which plays the open sound and pushes the screen onto the parent. Leaving
 * plays the dismiss sound before popping.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreen : AnimatedScreenState
{
    [SerializeField]
    private Button DebugLogButton;

    public TMP_Text ResText;

    public string DiscordUrl;

    protected override void Start()
    {
        base.Start();
        if (this.ResText != null)
        {
            // Shows Screen.currentResolution as width x height, for example "1920x1080".
            this.ResText.text = Screen.currentResolution.width + "x" + Screen.currentResolution.height;
        }
    }

    public void Click_Audio()
    {
        SettingsScreen.OpenSettingsScreen(this, "Audio Settings");
    }

    public void Click_Back()
    {
        // Goes through the override so the dismiss sound plays.
        this.PopScreen();
    }

    public override void PopScreen()
    {
        MenuAudioSfxHelper.PlaySettingsMenuDismissed();
        base.PopScreen();
    }

    public void Click_Keybindings()
    {
        SettingsScreen.OpenSettingsScreen(this, "Controls Settings");
    }

    public void Click_DebugLog()
    {
        SettingsScreen.OpenSettingsScreen(this, "Log Tracker");
    }

    public void Click_Game()
    {
        SettingsScreen.OpenSettingsScreen(this, "Game Settings");
    }

    public void Click_Video()
    {
        SettingsScreen.OpenSettingsScreen(this, "Video Settings");
    }

    public void Click_Language()
    {
        SettingsScreen.OpenSettingsScreen(this, "Change Locale");
    }

    public void Click_Discord()
    {
        Application.OpenURL(this.DiscordUrl);
    }

    /// <summary>
    /// Static, so any ScreenState can open a settings sub-screen with the same sound; the sound
    /// plays before the push.
    /// </summary>
    public static void OpenSettingsScreen(ScreenState parentScreen, string screenName)
    {
        MenuAudioSfxHelper.PlaySettingsMenuOpened();
        parentScreen.PushScreen(screenName, null);
    }
}
