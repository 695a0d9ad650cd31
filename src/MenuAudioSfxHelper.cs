/*
 * Gives menus static one-call entry points for their sound effects. Each Play method reads a clip
 * and volume pair from the most recently awakened instance and passes them to playSfx. playSfx
 * forwards them to AudioSfxController.Play2dSfx as a concurrent 2D sound. Before any instance has
 * run Awake, or after it is destroyed, the calls do nothing; they also do nothing for a slot whose
 * clip is unassigned. This lets menu code call them freely without checking whether audio is set
 * up.
 */
using NaughtyAttributes;
using UnityEngine;

public class MenuAudioSfxHelper : MonoBehaviour
{
    /// <summary>
    /// Each volume is paired with the clip declared right after it. The slider keeps the inspector
    /// value between 0 and 1, and the default of 1 plays the clip at full clip volume.
    /// </summary>
    [Slider(0f, 1f)]
    public float SettingChangedVolume = 1.0f;
    public AudioClip SettingChangedClip;
    [Slider(0f, 1f)]
    public float SettingsMenuOpenedVolume = 1.0f;
    public AudioClip SettingsMenuOpenedClip;
    [Slider(0f, 1f)]
    public float SettingsMenuDismissedVolume = 1.0f;
    public AudioClip SettingsMenuDismissedClip;
    [Slider(0f, 1f)]
    public float SettingsMenuNavVolume = 1.0f;
    public AudioClip SettingsMenuNavClip;

    [Slider(0f, 1f)]
    public float ConfirmDialogApproveVolume = 1.0f;
    public AudioClip ConfirmDialogApproveClip;
    [Slider(0f, 1f)]
    public float ConfirmDialogDenyVolume = 1.0f;
    public AudioClip ConfirmDialogDenyClip;

    [Slider(0f, 1f)]
    public float OpenPauseMenuVolume = 1.0f;
    public AudioClip OpenPauseMenuClip;
    [Slider(0f, 1f)]
    public float ClosePauseMenuVolume = 1.0f;
    public AudioClip ClosePauseMenuClip;
    [Slider(0f, 1f)]
    public float CyclePauseMenuVolume = 1.0f;
    public AudioClip CyclePauseMenuClip;
    [Slider(0f, 1f)]
    public float InventoryInfoSelectVolume = 1.0f;
    public AudioClip InventoryInfoSelectClip;
    [Slider(0f, 1f)]
    public float InventoryToggleOnVolume = 1.0f;
    public AudioClip InventoryToggleOnClip;
    [Slider(0f, 1f)]
    public float InventoryToggleOffVolume = 1.0f;
    public AudioClip InventoryToggleOffClip;
    [Slider(0f, 1f)]
    public float MapLegendOpenVolume = 1.0f;
    public AudioClip MapLegendOpenClip;
    [Slider(0f, 1f)]
    public float MapLegendCloseVolume = 1.0f;
    public AudioClip MapLegendCloseClip;
    [Slider(0f, 1f)]
    public float MapAddMarkerVolume = 1.0f;
    public AudioClip MapAddMarkerClip;
    [Slider(0f, 1f)]
    public float MapRemoveMarkerVolume = 1.0f;
    public AudioClip MapRemoveMarkerClip;
    [Slider(0f, 1f)]
    public float MapMoveCursorVolume = 1.0f;
    public AudioClip MapMoveCursorClip;

    [Slider(0f, 1f)]
    public float DialogSelectVolume = 1.0f;
    public AudioClip DialogSelectClip;
    [Slider(0f, 1f)]
    public float DialogChoiceMadeVolume = 1.0f;
    public AudioClip DialogChoiceMadeClip;

    [Slider(0f, 1f)]
    public float ChangeHeroChoiceVolume = 1.0f;
    public AudioClip ChangeHeroChoiceClip;

    [Slider(0f, 1f)]
    public float StartNewGameVolume = 1.0f;
    public AudioClip StartNewGameClip;

    /// <summary>
    /// Set in Awake, so the last instance to awaken wins. The static methods compare it with null
    /// through Unity's equality, which also treats a destroyed component as null.
    /// </summary>
    private static MenuAudioSfxHelper _instance;

    
    /// <summary>
    /// Every Play method below follows this same pattern: do nothing without an instance, otherwise
    /// pass the paired clip and volume to playSfx.
    /// </summary>
    public static void PlaySettingChanged()
    {
        if (_instance != null)
        {
            playSfx(_instance.SettingChangedClip, _instance.SettingChangedVolume);
        }
    }

    public static void PlaySettingsMenuOpened()
    {
        if (_instance != null)
        {
            playSfx(_instance.SettingsMenuOpenedClip, _instance.SettingsMenuOpenedVolume);
        }
    }
    public static void PlaySettingsMenuDismissed()
    {
        if (_instance != null)
        {
            playSfx(_instance.SettingsMenuDismissedClip, _instance.SettingsMenuDismissedVolume);
        }
    }
    public static void PlaySettingsMenuNav()
    {
        if (_instance != null)
        {
            playSfx(_instance.SettingsMenuNavClip, _instance.SettingsMenuNavVolume);
        }
    }

    public static void PlayConfirmDialogApprove()
    {
        if (_instance != null)
        {
            playSfx(_instance.ConfirmDialogApproveClip, _instance.ConfirmDialogApproveVolume);
        }
    }
    public static void PlayConfirmDialogDeny()
    {
        if (_instance != null)
        {
            playSfx(_instance.ConfirmDialogDenyClip, _instance.ConfirmDialogDenyVolume);
        }
    }

    public static void PlayOpenPauseMenu()
    {
        if (_instance != null)
        {
            playSfx(_instance.OpenPauseMenuClip, _instance.OpenPauseMenuVolume);
        }
    }
    public static void PlayClosePauseMenu()
    {
        if (_instance != null)
        {
            playSfx(_instance.ClosePauseMenuClip, _instance.ClosePauseMenuVolume);
        }
    }
    public static void PlayCyclePauseMenu()
    {
        if (_instance != null)
        {
            playSfx(_instance.CyclePauseMenuClip, _instance.CyclePauseMenuVolume);
        }
    }
    public static void PlayInventoryInfoSelect()
    {
        if (_instance != null)
        {
            playSfx(_instance.InventoryInfoSelectClip, _instance.InventoryInfoSelectVolume);
        }
    }
    public static void PlayInventoryToggleOn()
    {
        if (_instance != null)
        {
            playSfx(_instance.InventoryToggleOnClip, _instance.InventoryToggleOnVolume);
        }
    }
    public static void PlayInventoryToggleOff()
    {
        if (_instance != null)
        {
            playSfx(_instance.InventoryToggleOffClip, _instance.InventoryToggleOffVolume);
        }
    }
    public static void PlayMapLegendOpen()
    {
        if (_instance != null)
        {
            playSfx(_instance.MapLegendOpenClip, _instance.MapLegendOpenVolume);
        }
    }
    public static void PlayMapLegendClose()
    {
        if (_instance != null)
        {
            playSfx(_instance.MapLegendCloseClip, _instance.MapLegendCloseVolume);
        }
    }
    public static void PlayMapAddMarker()
    {
        if (_instance != null)
        {
            playSfx(_instance.MapAddMarkerClip, _instance.MapAddMarkerVolume);
        }
    }
    public static void PlayMapRemoveMarker()
    {
        if (_instance != null)
        {
            playSfx(_instance.MapRemoveMarkerClip, _instance.MapRemoveMarkerVolume);
        }
    }
    public static void PlayMapMoveCursor()
    {
        if (_instance != null)
        {
            playSfx(_instance.MapMoveCursorClip, _instance.MapMoveCursorVolume);
        }
    }

    public static void PlayDialogSelect()
    {
        if (_instance != null)
        {
            playSfx(_instance.DialogSelectClip, _instance.DialogSelectVolume);
        }
    }
    public static void PlayDialogChoiceMade()
    {
        if (_instance != null)
        {
            playSfx(_instance.DialogChoiceMadeClip, _instance.DialogChoiceMadeVolume);
        }
    }

    public static void PlayChangeHeroChoice()
    {
        if (_instance != null)
        {
            playSfx(_instance.ChangeHeroChoiceClip, _instance.ChangeHeroChoiceVolume);
        }
    }

    public static void PlayStartNewGame()
    {
        if (_instance != null)
        {
            playSfx(_instance.StartNewGameClip, _instance.StartNewGameVolume);
        }
    }

    /// <summary>
    /// Registers this component as the one the static Play methods read from.
    /// </summary>
    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// A missing clip is skipped here, so an empty inspector slot simply stays silent instead of
    /// reaching the audio controller.
    /// </summary>
    private static void playSfx(AudioClip sfx, float volume)
    {
        if (sfx != null)
        {
            AudioSfxController.Play2dSfx(sfx, volume, AudioSfxController.SfxType.Concurrent);
        }
    }
}
