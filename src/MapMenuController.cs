/*
 * Runs the pause-menu map in two modes. Standard lets the player pan, place and remove markers,
 * open the legend and zoom, while Teleport moves a highlight through unlocked save-point rooms.
 * Show lays out prompts for CurrentDisplayMode, and EnableInput and DisableInput gate FixedUpdate,
 * which sends at most one input action per tick to the handler for that mode. In Teleport mode the
 * chosen room name is held in _teleportDestination, and Hide passes it to
 * TeleportDestinationChosen before returning to Standard mode.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapMenuController : MonoBehaviour, MenuController
{
    public WorldMap WorldMap;
    public SpriteBlinker CursorBlinker;
    public UITMPTagParser PlaceMarkerText;
    public UITMPTagParser RemoveMarkerText;
    public UITMPTagParser ToggleLegendText;
    public PositionLerper MapLegendLerper;
    public Vector2 LegendOpenPosition;
    public Vector2 LegendClosedPosition;
    public float LegendAnimDuration = 0.3f;

    public GameObject LeftCycleUI;
    public GameObject RightCycleUI;
    public TMP_Text RightCycleText;

    public GameObject ChestPercentObject;
    public TMP_Text ChestPercentText;

    public UISimpleAnim AreaNameGroup;
    public TMP_Text AreaNameText;
    public RawImage MapImage;

    public Image ZoomIndicatorImage;
    public Sprite ZoomOutIndicator;
    public Sprite ZoomInIndicator;

    public GameObject TeleDirArrows;
    public UISimpleAnim RightTeleDirArrow;
    public UISimpleAnim LeftTeleDirArrow;

    public ControlsImage[] DynamicControlsImages;

    public string PauseTag = "alt";

    [HideInInspector]
    public DisplayMode CurrentDisplayMode = DisplayMode.Standard;
    public bool InputEnabled
    {
        get { return _canInteract; }
    }

    public delegate void TeleportDestinationDelegate(string destination);
    /// <summary>
    /// Hide calls it only in Teleport mode, with a room name or with null after a cancel.
    /// </summary>
    public TeleportDestinationDelegate TeleportDestinationChosen;

    /// <summary>
    /// True once at least one chest compass upgrade is counted; it gates the chest percentage
    /// display.
    /// </summary>
    private static bool HasChestCompass { get { return SaveData.GetTotalUpgradeCount(UpgradeType.UpgradeCategory.ChestCompass) > 0; } }

    /// <summary>
    /// Null means no teleport; cycling and Confirm set it, and Show and Cancel clear it.
    /// </summary>
    private string _teleportDestination;

    private WorldInfo.LevelQuad[] _savePointRooms;
    /// <summary>
    /// Index into _savePointRooms of the highlighted room; it starts at the player's current room.
    /// </summary>
    private int _currentTeleportIndex;

    private bool _canInteract;

    private bool _legendOpen;
    /// <summary>
    /// Records whether the area name panel is up, so its animation and sound play only when that
    /// state changes.
    /// </summary>
    private bool _areaNameShowing = false;

    public void Show()
    {
        _teleportDestination = null;
        configureLayoutForCurrentDisplayMode();

        // Whether the bestiary can open is checked on every Show, so the label follows the current
        // state.
        RightCycleText.SetLocalizedText(PauseMenuController.CanOpenBestiary()? "BESTIARY" : "OPTIONS");

        if(HasChestCompass)
        {
            ChestPercentText.text = GetChestPercentageText();
        }

        for (int i = 0; i < DynamicControlsImages.Length; ++i)
        {
            DynamicControlsImages[i].Configure();
        }

        AreaNameText.SetLocalizedText(getAreaTextForQuad(WorldMap.CurrentExploredQuad));
    }

    public static string GetChestPercentageText()
    {
        // Truncates to one decimal place: a return of 0.4567 becomes 456.7, floors to 456 and
        // divides to 45.6, giving "45.6%".
        return System.Math.Floor(EntityTracker.PercentOfChestsConsumed() * 1000) / 10 + "%";
    }

    public void Hide()
    {
        // In Teleport mode it reports even when the destination is null.
        if (CurrentDisplayMode == DisplayMode.Teleport && TeleportDestinationChosen != null)
        {
            TeleportDestinationChosen(_teleportDestination);
        }
       
        CurrentDisplayMode = DisplayMode.Standard;
        WorldMap.ResetPosition();
    }

    public void EnableInput()
    {
        _canInteract = true;
    }

    public void DisableInput()
    {
        _canInteract = false;
    }

    private void FixedUpdate()
    {
        // With input disabled neither mode reacts; Cutscene mode has no case here and handles no
        // input.
        if (!_canInteract)
        {
            return;
        }

        switch(CurrentDisplayMode)
        {
            case DisplayMode.Standard:
                updateStandard();
                break;

            case DisplayMode.Teleport:
                updateTeleport();
                break;
        }
    }

    private void configureLayoutForCurrentDisplayMode()
    {
        switch(CurrentDisplayMode)
        {
            case DisplayMode.Standard:
                PlaceMarkerText.gameObject.SetActive(true);
                RemoveMarkerText.gameObject.SetActive(true);
                LeftCycleUI.SetActive(true);
                RightCycleUI.SetActive(true);
                // The chest percentage shows only with a chest compass, and Show fills its text
                // only in that case too.
                ChestPercentObject.SetActive(HasChestCompass);

                PlaceMarkerText.Configure();
                RemoveMarkerText.Configure();
                ToggleLegendText.Configure();

                if(TeleDirArrows != null)
                {
                    TeleDirArrows.SetActive(false);
                }
                break;

            case DisplayMode.Teleport:
                ToggleLegendText.Configure();
                PlaceMarkerText.gameObject.SetActive(false);
                RemoveMarkerText.gameObject.SetActive(false);
                LeftCycleUI.SetActive(false);
                RightCycleUI.SetActive(false);
                ChestPercentObject.SetActive(false);

                if(TeleDirArrows != null)
                {
                    TeleDirArrows.SetActive(true);
                }

                // The highlight starts on the save-point room whose name matches the current room,
                // or on index 0 when none matches or the list is null.
                _savePointRooms = RoomLoadingManager.GetSavePointRooms();
                _currentTeleportIndex = 0;
                string _currentRoomName = RoomLoadingManager.GetCurrentRoomName();
                if(_savePointRooms != null)
                {
                    for(int i = 0; i < _savePointRooms.Length; i++)
                    {
                        if(_savePointRooms[i].name == _currentRoomName)
                        {
                            _currentTeleportIndex = i;
                            break;
                        }
                    }
                }

                // Teleport mode always shows the area name panel, whatever the legend state.
                configureAreaNamePanel();
                break;
        }
    }

    private void updateStandard()
    {
        int dx = InputHelper.MenuHorizontal;
        int dy = InputHelper.MenuVertical;
        // Checks run in order and each returns after acting, so movement comes before Confirm,
        // then Clear, the legend and zoom, and only one acts per tick.
        if (dx != 0 || dy != 0)
        {
            WorldMap.MovePosition(dx, dy);
            AreaNameText.SetLocalizedText(getAreaTextForQuad(WorldMap.CurrentExploredQuad));
            MenuAudioSfxHelper.PlayMapMoveCursor();
            return;
        }

        if (InputHelper.Confirm)
        {
            WorldMap.Mark();
            MenuAudioSfxHelper.PlayMapAddMarker();

            for (int i = 0; i < DynamicControlsImages.Length; ++i)
            {
                DynamicControlsImages[i].Configure();
            }
            return;
        }

        if (InputHelper.Clear)
        {
            WorldMap.UnMark();
            MenuAudioSfxHelper.PlayMapRemoveMarker();

            for (int i = 0; i < DynamicControlsImages.Length; ++i)
            {
                DynamicControlsImages[i].Configure();
            }
            return;
        }

        if(InputHelper.MenuInfo)
        {
            toggleLegend();
            return;
        }

        if (InputHelper.ZoomMap)
        {
            zoomMapToggle();
        }
    }

    private void updateTeleport()
    {
        int dx = InputHelper.MenuHorizontal;
        if (dx != 0)
        {
            // Left steps to higher indices through highlightPreviousSavePoint and right steps to
            // lower ones through highlightNextSavePoint; each plays its arrow animation if one is
            // assigned.
            if (dx < 0)
            {
                highlightPreviousSavePoint();
                if (LeftTeleDirArrow != null)
                {
                    LeftTeleDirArrow.RunAnim();
                }
            }
            else
            {
                highlightNextSavePoint();
                if (RightTeleDirArrow != null)
                {
                    RightTeleDirArrow.RunAnim();
                }
            }

            return;
        }

        if (InputHelper.Confirm)
        {
            // Confirming the room the player is already in does nothing and the map stays open.
            if(WorldMap.CurrentHighlightRoomName != RoomLoadingManager.GetCurrentRoomName())
            {
                _teleportDestination = WorldMap.CurrentHighlightRoomName;
                GlobalEvents.SendEvent(new PauseMenuController.CloseEvent());
            }
            return;
        }

        if (InputHelper.Cancel || InputHelper.Pause || InputHelper.PauseAlt)
        {
            // While the pauser waits after losing focus these inputs are ignored and fall through
            // to the legend and zoom checks.
            if (!GameHudScreen.Instance.Pauser.WaitingFromUnfocus)
            {
                _teleportDestination = null;
                GlobalEvents.SendEvent(new PauseMenuController.CloseEvent());
                return;
            }
        }

        if(InputHelper.MenuInfo)
        {
            toggleLegend();
            return;
        }

        if (InputHelper.ZoomMap)
        {
            zoomMapToggle();
            return;
        }
    }

    private void toggleLegend()
    {
        _legendOpen = !_legendOpen;

        // LegendAnimDuration times both this slide and the area name animation in
        // configureAreaNamePanel.
        Vector2 destination = _legendOpen ? LegendOpenPosition : LegendClosedPosition;

        MapLegendLerper.BeginLerp(destination, LegendAnimDuration);

        configureAreaNamePanel();

        for (int i = 0; i < DynamicControlsImages.Length; ++i)
        {
            DynamicControlsImages[i].Configure();
        }
    }

    private void configureAreaNamePanel()
    {
        // The panel is wanted while the legend is open or in Teleport mode; the _areaNameShowing
        // check stops repeated calls from replaying the animation and sound.
        if (_legendOpen || CurrentDisplayMode == DisplayMode.Teleport)
        {
            if (_areaNameShowing == false)
            {
                _areaNameShowing = true;
                MenuAudioSfxHelper.PlayMapLegendOpen();
                AreaNameGroup.RunAnim(LegendAnimDuration, false);
            }
        }
        else if (_areaNameShowing)
        {
            _areaNameShowing = false;
            MenuAudioSfxHelper.PlayMapLegendClose();
            AreaNameGroup.RunAnim(LegendAnimDuration, true);
        }
    }

    private void zoomMapToggle()
    {
        if(WorldMap != null)
        {
            WorldMap.ZoomMapToggle();
            // The texture is picked after the toggle, so it matches the new zoom state; the
            // indicator shows the zoom-in sprite while zoomed out.
            MapImage.texture = WorldMap.ZoomedOut ? WorldMap.BigMapTexture : WorldMap.DefaultMapTexture;

            if(ZoomIndicatorImage != null)
            {
                ZoomIndicatorImage.sprite = WorldMap.ZoomedOut ? ZoomInIndicator : ZoomOutIndicator;
            }
        }

        // Prompts are reconfigured even when WorldMap is null.
        for(int i = 0; i < DynamicControlsImages.Length; ++i)
        {
            DynamicControlsImages[i].Configure();
        }
    }

    private void highlightPreviousSavePoint()
    {
        // Steps forward through the array, wrapping from the last index to 0, to the first room
        // that is explored and has an empty save_unlock_key or a switch that is on. Example: with
        // 4 rooms at index 3, index 0 is checked first. If no room qualifies, the loop stops on
        // coming back to the start index and that room stays selected.
        WorldInfo.LevelQuad quad = _savePointRooms[_currentTeleportIndex];
        int previousIndex = _currentTeleportIndex;
        do
        {
            _currentTeleportIndex++;
            if(_currentTeleportIndex >= _savePointRooms.Length)
            {
                _currentTeleportIndex = 0;
            }
            quad = _savePointRooms[_currentTeleportIndex];
            if(WorldMap.IsQuadExplored(quad) && (string.IsNullOrEmpty(quad.save_unlock_key) || GlobalStats.GetSwitchState(quad.save_unlock_key, false)))
            {
                break;
            }
        }
        while(previousIndex != _currentTeleportIndex);

        // The selected name becomes the destination at once, so Hide reports it unless Cancel
        // clears it first.
        _teleportDestination = quad.name;
        WorldMap.SelectQuad(quad);
        AreaNameText.SetLocalizedText(getAreaTextForQuad(quad));
    }

    private void highlightNextSavePoint()
    {
        // Same search as highlightPreviousSavePoint but stepping backward, wrapping from 0 to the
        // last index.
        WorldInfo.LevelQuad quad = _savePointRooms[_currentTeleportIndex];
        int previousIndex = _currentTeleportIndex;
        do
        {
            _currentTeleportIndex--;
            if (_currentTeleportIndex < 0)
            {
                _currentTeleportIndex = _savePointRooms.Length - 1;
            }
            quad = _savePointRooms[_currentTeleportIndex];
            if(WorldMap.IsQuadExplored(quad) && (string.IsNullOrEmpty(quad.save_unlock_key) || GlobalStats.GetSwitchState(quad.save_unlock_key, false)))
            {
                break;
            }
        }
        while(previousIndex != _currentTeleportIndex);
        
        _teleportDestination = quad.name;
        WorldMap.SelectQuad(quad);
        AreaNameText.SetLocalizedText(getAreaTextForQuad(quad));
    }

    /// <summary>
    /// Returns a text key for SetLocalizedText; null quads and map_color values with no case, such
    /// as 4 and 9, give "Unexplored".
    /// </summary>
    private string getAreaTextForQuad(WorldInfo.LevelQuad quad)
    {
        if(quad == null)
        {
            return "Unexplored";
        }
        switch(quad.map_color)
        {
            case 0:
                // Color 0 gives a different name in the world named WorldNew.
                if(RoomLoadingManager.GetCurrentWorldName() == "WorldNew")
                {
                    return "Fairly Creepy Cave??";
                }
                return "The Truth";
            case 1:
                // Matching uses the lowercased room name and runs in order, so a room named
                // East_Catacombs matches "east" first and gets "Ruzenverg's Garden", not the
                // laboratory.
                string nameLower = quad.name.ToLowerInvariant();
                if(nameLower.Contains("mournsalt") || nameLower.Contains("east"))
                {
                    return "Ruzenverg's Garden";
                }
                if(nameLower.Contains("catacombs"))
                {
                    return "Malerance's Laboratory";
                }
                return "Lair Of Corruption";
            case 2:
                return "Sanctuary";
            case 3:
                return "Ogre Fortress";
            case 5:
                return "Forlorn Ruins";
            case 6:
                return "Mournsalt";
            case 7:
                return "Forgotten Roots";
            case 8:
                return "Darkcross";
            case 10:
                return "Ethereal Palace";
            case 11:
                return "Polyandrium";
        }

        return "Unexplored";
    }

    /// <summary>
    /// Cutscene has no branch in FixedUpdate or configureLayoutForCurrentDisplayMode, so in that
    /// mode the map takes no input and Show changes no layout.
    /// </summary>
    public enum DisplayMode
    {
        Standard,
        Teleport,
        Cutscene
    }
}
