/*
 * Drives the save-slot menu. On Awake it reads every slot summary once and spreads them over three
 * numbered slot entries and one autosave entry. Clicks then load, start, copy or erase a slot, and
 * each copy or erase re-reads the summaries. Picking a game locks the menu, starts a delay timer
 * that FixedUpdate advances, and hands over to the loading scene. If the summaries fail to load,
 * `_failedSlotsLoad` is set and every slot action returns at once.
 */
using System;
using Newtonsoft.Json;
using TinyJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadGameScreen : AnimatedScreenState
{
    public const int MAX_SLOT_COUNT = 3;

    /// <summary>
    /// Added to the slot list's starting Y when there is no autosave, so the list moves into the
    /// space the hidden autosave row leaves.
    /// </summary>
    public float SlotsOffsetWhenNoAuto = 30f;

    [SerializeField] SaveSlotEntry[] Slots;
    [SerializeField] SaveSlotEntry AutosaveSlot;
    [SerializeField] GameObject AutosaveSlotSeparator;

    public bool AllowCopying = true;

    public CanvasGroup MenuCanvasGroup;
    public RectTransform SlotsParent;
    public GameObject ErrorText;

    /// <summary>
    /// Set only when `SaveSlotData.GetAllSlots` returns null. It blocks every slot click and the
    /// initial navigation.
    /// </summary>
    [NonSerialized] bool _failedSlotsLoad;

    /// <summary>
    /// Slot index waiting on the erase confirmation, which reports back only a bool.
    /// </summary>
    int _slotTarget;
    int _nextAvailableSlot;
    float _baseSlotParentY;

    public float LoadRoomDelay = 0.5f;
    Timer _loadGameDelay;

    protected override void Awake()
    {
        base.Awake();

        // `onBeginLoad` is handed to this timer. It does not run here: `beginLoading` restarts the
        // timer and `FixedUpdate` advances it.
        _loadGameDelay = new Timer(LoadRoomDelay, false, false, onBeginLoad);

        // Captured before `loadSaveSlotData`, which can move `SlotsParent`. Reloads then add the
        // offset to this base, so the shift never stacks.
        _baseSlotParentY = SlotsParent.anchoredPosition.y;

        loadSaveSlotData();
    }

    protected override void Start()
    {
        base.Start();

        navigateToLastPlayed();
        GamepadNav.enabled = false;
    }

    /// <summary>
    /// Rebuilds every entry from scratch. It resets all entries to empty first, so a slot that was
    /// erased or is missing from the summaries shows as empty.
    /// </summary>
    void loadSaveSlotData()
    {
        var slots = SaveSlotData.GetAllSlots();
        //didn't find a file, probably, and the backup was corrupt
        //or there was an unhandleable error (wrong permissions?)
        if (slots == null)
        {
            _failedSlotsLoad = true;
            if (ErrorText != null)
                ErrorText.SetActive(true);
            return;
        }

        //by default, there are no games
        AutosaveSlot.ConfigureForEmpty();
        for (int i = 0; i < MAX_SLOT_COUNT; i++)
            Slots[i].ConfigureForEmpty();
        
        int checkCount = 0;
        // Counts real saves with an in-range ID to decide copying. For example, two saves give 2 <
        // 3, so copy is allowed. Three saves fill every slot, so copy is off for all of them.
        for (int i = 0; i < slots.Length; i++)
        {
            int index = slots[i].SlotID;
            if (index >= 0 && index < MAX_SLOT_COUNT)
            {
                //count the non-autosave slots
                if(!slots[i].IsAutosave)
                    checkCount += 1;
            }
        }

        //if the number of ACTUAL saves is less than 3, then allow copying a save
        bool canCopy = (checkCount < MAX_SLOT_COUNT);
        
        //break down the slot summaries and assign them
        for (int i = 0; i < slots.Length; i++)
        {
            // An out-of-range ID is only logged, and the entry it would have filled stays empty.
            int index = slots[i].SlotID;
            //found a valid slot ID
            if (index >= 0 && index < MAX_SLOT_COUNT)
            {
                // A summary marked as autosave goes to the single autosave entry whatever its ID.
                // The autosave can never be copied.
                if (slots[i].IsAutosave)
                    AutosaveSlot.Configure(slots[i], false);
                else
                    Slots[index].Configure(slots[i], AllowCopying && canCopy);
            }
            else
            {
                Debug.LogWarning("Slot index is out of range for slot '" + slots[i].Name + "'.");
            }
        }

        //if there's no valid autosave, then get rid of this AFTER configuring
        if (AutosaveSlot.Type == SaveSlotEntry.SlotType.Empty)
        {
            AutosaveSlot.gameObject.SetActive(false);
            AutosaveSlotSeparator.SetActive(false);
            // Uses the captured base so that repeated reloads land at the same Y.
            SlotsParent.SetAnchoredY(_baseSlotParentY + SlotsOffsetWhenNoAuto);
        }
    }

    #region Input handling

    public void Click_SelectAutosaveSlot()
    {
        if (_failedSlotsLoad)
            return;

        if (AutosaveSlot.Type == SaveSlotEntry.SlotType.Valid)
        {
            // The autosave is loaded by the fixed slot name "AUTO" rather than by the name in its
            // summary.
            SaveData.LoadFromDisk("AUTO", false, null);

            MenuAudioSfxHelper.PlayStartNewGame();
            beginLoading();
        }
        else
        {
            Debug.LogError("Attempted to load autosave slot that's not valid (corrupt or empty)");
            return;
        }
    }

    public void Click_SelectSlot(int index)
    {
        if (_failedSlotsLoad)
            return;

        //select the respective slot
        if (index >= 0 && index < MAX_SLOT_COUNT)
        {
            // The slot's state picks the action. An empty slot starts a new game through hero
            // selection, a valid slot loads at once, and a corrupt slot only logs.
            switch (Slots[index].Type)
            {
                case SaveSlotEntry.SlotType.Empty:
                    //go to the class selection screen
                    var heroScreen = PushScreen("Choose Hero") as ChooseHeroScreen;
                    // Runs after a hero version is chosen. It loads the empty slot under its
                    // generated slot name with that version, then starts the delayed load.
                    heroScreen.HeroVersionDecisionCallback = versionName =>
                    {
                        SaveData.LoadFromDisk(SaveSlotData.GetSlotName(index), false, versionName);

                        beginLoading();
                    };

                    heroScreen.CancelCallback = () =>
                    {
                        // Re-assigns the current nav target to itself with the nav sound muted,
                        // which re-selects the slot silently after the hero screen is cancelled.
                        bool revert = GamepadNav.UseSettingsNavSound;
                        GamepadNav.UseSettingsNavSound = false;
                        GamepadNav.Current = GamepadNav.Current;
                        GamepadNav.UseSettingsNavSound = revert;
                    };

                    MenuAudioSfxHelper.PlaySettingsMenuOpened();
                    break;
                case SaveSlotEntry.SlotType.Valid:
                    //pass in the hero skin
                    SaveData.LoadFromDisk(Slots[index].slotData.Name, false, Slots[index].slotData.HeroSkin);

                    MenuAudioSfxHelper.PlayStartNewGame();
                    beginLoading();
                    break;
                case SaveSlotEntry.SlotType.Corrupt:
                    Debug.LogError("Attempted to load save slot that's corrupt");
                    break;
                default:
                    break;
            }
        }
    }

    public void Click_Back()
    {
        PopScreen();
    }

    public void Click_EraseSlot(int index)
    {
        if (_failedSlotsLoad)
            return;

        _slotTarget = index;
        var panel = PushScreen("Confirmation Panel") as ConfirmationPanelScreen;
        // The prompt uses the 1-based slot number, so index 0 replaces `_SLOTNUM_` with "1".
        panel.PreLocalizedText = LocalizationManager.GetLocalizedText(ERASE_SLOT_PROMPT, getEraseSource()).Replace(SLOT_NUM_STRING, (_slotTarget + 1).ToString());
        panel.ConfirmButtonText = "Erase";
        panel.DenyButtonText = "Cancel";
        panel.ResponseCallback = OnConfirmationResponse;
    }

    public void Click_CopySlot(int index)
    {
        if (_failedSlotsLoad)
            return;

        // Falls back to the generated slot name when the summary has no name.
        string sourceSlot = Slots[index].slotData.Name;
        if (sourceSlot.IsEmpty())
            sourceSlot = SaveSlotData.GetSlotName(index);

        Debug.Log("copying slot " + sourceSlot);
        
        //get the first available empty slot
        int dstIndex = -1;
        // Takes the lowest-index empty entry as the destination. For example, if slots 0 and 2
        // hold saves, the copy goes to slot 1.
        for (int i = 0; i < Slots.Length; i++)
        {
            if (Slots[i].Type == SaveSlotEntry.SlotType.Empty)
            {
                dstIndex = i;
                break;
            }
        }

        // dstIndex must be between 0 and MAX_SLOTS
        if (dstIndex >= 0 && dstIndex < MAX_SLOT_COUNT)
        {
            SaveData.CopySaveSlot(sourceSlot, SaveSlotData.GetSlotName(dstIndex));
            // Re-reads the slots so the copy shows up and the copy buttons are re-evaluated before
            // the copy is selected.
            loadSaveSlotData();

            navigateToSlot(Slots[dstIndex]);
            MenuAudioSfxHelper.PlaySettingChanged();
        }
        else
        {
            Debug.LogError("Attempted to copy slot " + index + " when there was no available empty slot.");
        }
    }

    #endregion

    #region Delete slot screen handling

    const string SLOT_NUM_STRING = "_SLOTNUM_";
    const string ERASE_SLOT_PROMPT = "Are you sure you want to erase Slot _SLOTNUM_?";

    string getEraseSource()
    {
        return null;
    }

    #endregion

    public override void PopScreen()
    {
        MenuAudioSfxHelper.PlaySettingsMenuDismissed();

        // Nav is switched off before the base pop.
        GamepadNav.enabled = false;
        base.PopScreen();
    }

    void OnConfirmationResponse(bool erase)
    {
        if (erase)
        {
            //backup and delete the existing slot
            string sourceSlot = Slots[_slotTarget].slotData.Name;
            if (sourceSlot.IsEmpty())
                sourceSlot = SaveSlotData.GetSlotName(_slotTarget);

            Debug.Log("erasing slot " + sourceSlot);
            // The backup is made before the erase.
            SaveSlotData.CreateBackup(sourceSlot);
            SaveData.EraseSaveSlot(sourceSlot);

            loadSaveSlotData();
            // Moves selection to the slot that was just erased, which now shows as empty.
            navigateToSlot(Slots[_slotTarget]);
        }
        else
        {
            //re-select the current target
            GamepadNav.Current = GamepadNav.Current;
        }
    }

    #region Beginning the game

    void FixedUpdate()
    {
        _loadGameDelay.update();
    }

    void beginLoading()
    {
        //do NOT allow for any further input
        MenuCanvasGroup.interactable = false;
        GamepadNav.enabled = false;
        
        _loadGameDelay.resetAndStart();
    }

    void onBeginLoad()
    {
        // Persistent loading is started only when the loaded save names a room. The loading scene
        // is opened in either case.
        if (!SaveData.CurrentRoomName.IsEmpty())
        {
            ScenePersistentLoading.BeginLoading(SaveData.CurrentRoomName, false, ScenePersistentLoading.PersistentLoadType.Standard, SaveData.CurrentWorldName, false);
        }

        // Single mode replaces every open scene, this menu included.
        SceneManager.LoadSceneAsync("LoadingScreen", LoadSceneMode.Single);
    }

    #endregion

    #region Nav shortcut

    void navigateToLastPlayed()
    {
        if (_failedSlotsLoad)
            return;

        SaveSlotEntry mostRecentSlot = Slots[0];
        // Slot 0 is the default target. It starts at 0 ticks if it holds no valid save, so any
        // valid slot with positive ticks replaces it.
        long highestTicks = Slots[0].Type != SaveSlotEntry.SlotType.Valid ? 0 : Slots[0].slotData.TimestampTicks;

        for (int i = 1; i < Slots.Length; i++)
        {
            if (Slots[i].Type == SaveSlotEntry.SlotType.Valid)
            {
                long ticks = Slots[i].slotData.TimestampTicks;
                if (ticks > highestTicks)
                {
                    mostRecentSlot = Slots[i];
                    highestTicks = ticks;
                }
            }
        }

        if (AutosaveSlot.Type == SaveSlotEntry.SlotType.Valid)
        {
            long ticks = AutosaveSlot.slotData.TimestampTicks;
            // Uses >= so the autosave wins a tie with the newest manual slot.
            if (ticks >= highestTicks)
            {
                mostRecentSlot = AutosaveSlot;
                highestTicks = ticks;
            }
        }

        navigateToSlot(mostRecentSlot);
    }

    /// <summary>
    /// Saves the nav-sound setting, turns it off for the selection change, then restores it, so the
    /// jump is silent.
    /// </summary>
    void navigateToSlot(SaveSlotEntry slot)
    {
        //don't want a nav sound here
        bool revert = GamepadNav.UseSettingsNavSound;
        GamepadNav.UseSettingsNavSound = false;
        GamepadNav.Current = slot.GetComponent<Button>();
        GamepadNav.UseSettingsNavSound = revert;
    }

    #endregion
}
