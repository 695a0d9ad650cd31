/*
 * Starts the configured load-time or menu track through MusicAudioSourceController, or fades all
 * music out when no clip is set. It also re-applies the stored music volume whenever the music
 * volume option changes.
 */
using UnityEngine;

public class MenuMusicManager : MonoBehaviour
{
    public MusicData MusicToPlayOnLoad;
    public MusicData MusicToPlayOnMenu;
    private void Awake()
    {
        // Subscribes with this component as the owner for the "OPTION" event.
        GlobalEvents.Listen("OPTION", this, onOptionsChanged);
    }

    /// <summary>
    /// With a clip, every previous track is faded out before the new one starts. Without a clip,
    /// all music is faded out using this entry's fade-out time. OnMenu behaves the same way for the
    /// menu entry.
    /// </summary>
    public void OnLoad()
    {
        if (MusicToPlayOnLoad.Clip != null)
        {
            MusicAudioSourceController.FadeIntoNewTrack(MusicToPlayOnLoad.Clip, MusicToPlayOnLoad.VolumeScale,
                MusicToPlayOnLoad.DefaultDelay, MusicToPlayOnLoad.DefaultFadeInTime,
                MusicToPlayOnLoad.DefaultFadeOutTime, stopAllPreviousMusic: true);
        }
        else
        {
            MusicAudioSourceController.StopAllMusic(MusicToPlayOnLoad.DefaultFadeOutTime);
        }
    }

    public void OnMenu()
    {
        if (MusicToPlayOnMenu.Clip != null)
        {
            MusicAudioSourceController.FadeIntoNewTrack(MusicToPlayOnMenu.Clip, MusicToPlayOnMenu.VolumeScale,
                MusicToPlayOnMenu.DefaultDelay, MusicToPlayOnMenu.DefaultFadeInTime,
                MusicToPlayOnMenu.DefaultFadeOutTime, stopAllPreviousMusic: true);
        }
        else
        {
            MusicAudioSourceController.StopAllMusic(MusicToPlayOnMenu.DefaultFadeOutTime);
        }
    }

    private void onOptionsChanged(EventNotifier.Event e)
    {
        // The event is cast with "as", so this handler relies on "OPTION" events carrying an
        // OptionsValueChangedEvent.
        string changedOption = (e as OptionsValueChangedEvent).OptionName;
        if (changedOption == "VOLUME_MUSIC")
        {
            // The setting is stored as a whole percentage, defaulting to 100. For example, 75
            // becomes a scale of 0.75.
            MusicAudioSourceController.SetGlobalMusicVolumeScale(PlayerPrefs.GetInt("VOLUME_MUSIC", 100) / 100f);
        }
    }
}
