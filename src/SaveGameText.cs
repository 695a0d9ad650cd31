/*
 * Shows a delayed on-screen message, by default the game-saved text, through the shared text
 * manager. Either ShowText overload moves the text manager to PositionOffset, stores the text and
 * sound, and restarts a delay timer. FixedUpdate advances that timer, and when it fires,
 * displayText shows the stored text for SaveGameTextDisplayDuration in SaveGameVoice and plays the
 * stored sound.
 */
using UnityEngine;

public class SaveGameText : MonoBehaviour, IPausable
{
    public float SaveGameTextAppearDelay = 0.7f;

    public float SaveGameTextDisplayDuration = 0.8f;

    public Vector2 PositionOffset;

    public AudioClip savesound;

    public NPCVoiceType SaveGameVoice;

    private Timer _textAppearDelayTimer;

    private string _textToDisplay;

    private AudioClip _sfxToPlay;

    private const string SAVE_GAME_TEXT = "GAME SAVED";

    public void ShowText()
    {
        GameSavedVoiceObject.GetTextManager().transform.SetLocalPosition2D(this.PositionOffset);
        this._textToDisplay = "GAME SAVED";
        this._sfxToPlay = this.savesound;
        // Restarting the timer means that a second call within the delay replaces the pending text
        // and sound, so only the last one is shown.
        this._textAppearDelayTimer.resetAndStart();
    }

    public void ShowText(string textToDisplay, AudioClip sfxToPlay)
    {
        GameSavedVoiceObject.GetTextManager().transform.SetLocalPosition2D(this.PositionOffset);
        this._textToDisplay = textToDisplay;
        this._sfxToPlay = sfxToPlay;
        this._textAppearDelayTimer.resetAndStart();
    }

    private void Awake()
    {
        this._textToDisplay = "GAME SAVED";
        // The delay is read only here, so later edits to SaveGameTextAppearDelay do not change the
        // timer.
        this._textAppearDelayTimer = new Timer(this.SaveGameTextAppearDelay, false, false, new Timer.TimerCallback(this.displayText));
    }

    private void FixedUpdate()
    {
        this._textAppearDelayTimer.update();
    }

    private void displayText()
    {
        Text_manager textManager = GameSavedVoiceObject.GetTextManager();
        if (textManager != null)
        {
            textManager.DisplayText(this._textToDisplay, this.SaveGameTextDisplayDuration, true, false, false, this.SaveGameVoice, null);
            // If the text manager is null, neither the text nor the sound is produced.
            if (this._sfxToPlay != null)
            {
                AudioSfxController.Play2dSfx(this._sfxToPlay, 0.2f, AudioSfxController.SfxType.Unique);
            }
        }
    }
}
