/*
 * In-game HUD and static access point (Instance) for other screens. Awake subscribes to global
 * events for pickups, upgrades, readables, inventory selection and quantities, saves and option
 * changes, and responds by pushing child screens or updating the four inventory slots. Start waits
 * for the player script before showing discovered items and selecting the saved berry. A speedrun
 * timer is created or destroyed from the SPEED_TIMER preference and repositioned when the minimap
 * toggles or the boss state changes.
 */
using System.Collections;
using UnityEngine;

public class GameHudScreen : ScreenState
{
    /// <summary>
    /// Assigned in Awake, so the last HUD to wake is the one reached here; CreditsScreen checks it
    /// for null.
    /// </summary>
    public static GameHudScreen Instance;

    public MapMenuController MapMenu;
    public Canvas MainCanvas;
    public UIInventorySlot[] InventoryDisplayItems;
    public SaveIcon AutosaveIcon;
    public GameSavedVoiceObject GameSavedVoiceObject;
    public SimplePauser Pauser;
    public MiniMap Minimap;
    public bosshealth_controller BossHealthController;
    public GameObject SkullGroup2;
    
    public Transform SpeedrunTimerParent;
    public SpeedrunTimerDisplay SpeedrunTimerPrefab;
    public Vector2 DefaultSpeedrunTimerPos;
    public Vector2 MinimapBigSpeedrunTimerPos;
    public Vector2 DoubleBossSpeedrunTimerPos;
    
    private const string DIALOG_SELECT = "Dialogue Select";
    
    /// <summary>
    /// Slot indexes into InventoryDisplayItems; GetDisplayIndex maps item names to them, so the
    /// array needs these four entries in this order.
    /// </summary>
    private const int STONE = 0;
    private const int BAIT = 1;
    private const int STICKY = 2;
    private const int STINKY = 3;

    private SpeedrunTimerDisplay _speedrunTimerRef;

    /// <summary>
    /// Backed by a plain field, so EscapeTimerScreen can set it to null directly.
    /// </summary>
    public override ScreenState ChildScreen
    {
        get
        {
            return _childScreen;
        }
        set
        {
            _childScreen = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        canvas = MainCanvas;

        GlobalEvents.Listen("FIRST_PICKUP", this, onItemPickup);
		GlobalEvents.Listen("upgrade_pickup", this, onItemUpgrade);
        GlobalEvents.Listen("readable", this, onRead);
        GlobalEvents.Listen("ITEM_SELECT", this, selectionChanged);
        GlobalEvents.Listen("ITEM_AMT_CHNG", this, quantityChanged);
        GlobalEvents.Listen("ITEM_MAX_AMT_CHNG", this, maxQuantityChanged);
        
        if (AutosaveIcon != null)
        {
            // SAVE is only listened to when there is an icon to show.
            GlobalEvents.Listen("SAVE", this, onShowAutosaveIcon);
        }
        
        // Applies the stored timer preference immediately on load.
        updateTimerDisplays();

        if (Minimap != null)
        {
            // Plain assignment, replacing any callback the minimap already had.
            Minimap.MinimapToggledCallback = updateTimerDisplays;
        }

        GlobalEvents.Listen("OPTION", this, onOptionValueChanged);

        if (BossHealthController != null)
        {
            BossHealthController.OnBossStateChangedCallback = onBossStateChanged;
        }
    }

    public DialogueSelectScreen ShowDialogSelect()
    {
        return PushScreen(DIALOG_SELECT) as DialogueSelectScreen;
    }

    public EscapeTimerScreen ShowEscapeTimer()
    {
        return PushScreen(EscapeTimerScreen.SCREEN_NAME) as EscapeTimerScreen;
    }

    public GameOverScreen ShowGameOver()
    {
        return PushScreen(GameOverScreen.SCREEN_NAME) as GameOverScreen;
    }

    private IEnumerator Start()
    {
        // Polls once per frame, because ShowFoundItems and SelectItem dereference the player's
        // inventory.
        while (PlayerReference.PlayerScript == null)
        {
            yield return null;
        }

        ShowFoundItems();
        SelectItem(SaveData.HeroStats.SelectedBerry);
    }

    private void ShowFoundItems()
    {
        // Only discovered items get their slot filled and activated; other slots keep their scene
        // state.
        if (PlayerReference.PlayerScript.Inventory.DiscoveredItem("Stone"))
        {
            InventoryDisplayItems[STONE].HUDSetQuantity(PlayerReference.PlayerScript.Inventory.GetItemData("Stone"));
            InventoryDisplayItems[STONE].gameObject.SetActive(true);
        }
        if (PlayerReference.PlayerScript.Inventory.DiscoveredItem("Light Berry"))
        {
            InventoryDisplayItems[BAIT].HUDSetQuantity(PlayerReference.PlayerScript.Inventory.GetItemData("Light Berry"));
            InventoryDisplayItems[BAIT].gameObject.SetActive(true);
        }
        if (PlayerReference.PlayerScript.Inventory.DiscoveredItem("Sticky Fruit"))
        {
            InventoryDisplayItems[STICKY].HUDSetQuantity(PlayerReference.PlayerScript.Inventory.GetItemData("Sticky Fruit"));
            InventoryDisplayItems[STICKY].gameObject.SetActive(true);
        }
        if (PlayerReference.PlayerScript.Inventory.DiscoveredItem("Pungent Fruit"))
        {
            InventoryDisplayItems[STINKY].HUDSetQuantity(PlayerReference.PlayerScript.Inventory.GetItemData("Pungent Fruit"));
            InventoryDisplayItems[STINKY].gameObject.SetActive(true);
        }
    }

    private void onItemPickup(EventNotifier.Event e)
    {
        // Skips the push while an Item Pickup screen is already the child, so a second pickup
        // during one is not shown.
        if (ChildScreen == null || (ChildScreen != null && ChildScreen.name != "Item Pickup"))
        {
            ItemType item = ((FirstItemPickupEvent)e).PickedUpItem.Type;
            ((ItemPickupScreen)PushScreen("Item Pickup")).PrepareToShow(item.PickupTitle, item.Description, item.HighResIcon, item.FanfareOnFirstPickup, item.FirstPickupTutorial);
        }
    }

    private void onItemUpgrade(EventNotifier.Event e)
    {
        if (ChildScreen == null || (ChildScreen != null && ChildScreen.name != "Item Pickup"))
        {
            UpgradeType upgrade = ((UpgradePickupEvent)e).UpgradeType;
            ItemPickupScreen screen = (ItemPickupScreen)PushScreen("Item Pickup");

            // Unlike item pickups, this passes the upgrade itself as an extra argument.
            screen.PrepareToShow(upgrade.PickupTitle, upgrade.Description, upgrade.HighResIcon,
                upgrade.FanfareOnPickup, upgrade.GetTutorial(), upgrade);
        }
    }

    private void onRead(EventNotifier.Event e)
    {
        ((ReadSignScreen)PushScreen("Read Sign")).OnRead(e);
    }

    private void selectionChanged(EventNotifier.Event e)
    {
        InventorySelectionChangeEvent selectEvent = e as InventorySelectionChangeEvent;
        SelectItem(selectEvent.Selection);
    }

    private void SelectItem(int index)
    {
        // Indexes at or past the slot count are ignored.
        if (index >= InventoryDisplayItems.Length)
        {
            return;
        }

        InventoryDisplayItems[index].Select();
    }

    private void quantityChanged(EventNotifier.Event e)
    {
        InventoryQuantityChangeEvent changeEvent = e as InventoryQuantityChangeEvent;

        int index = GetDisplayIndex(changeEvent.ChangedItem.Type);
        // Items outside the four mapped names return -1 and are ignored. A slot is activated on
        // its first quantity change even if ShowFoundItems skipped it.
        if (index < 0 || index >= InventoryDisplayItems.Length)
        {
			return;
		}
        
        if(!InventoryDisplayItems[index].gameObject.activeInHierarchy)
        {
            InventoryDisplayItems[index].gameObject.SetActive(true);
        }
        InventoryDisplayItems[index].HUDSetQuantity(changeEvent.ChangedItem);
    }

    private void maxQuantityChanged(EventNotifier.Event e)
    {
        InventoryMaxQuantityChangeEvent changeEvent = e as InventoryMaxQuantityChangeEvent;
        
        // This event carries an ItemType rather than item data, so the current data is looked up
        // in the inventory by the type's name.
        int index = GetDisplayIndex(changeEvent.ChangedItem);
        if (index < 0 || index >= InventoryDisplayItems.Length)
        {
			return;
		}

        ItemData item = PlayerReference.PlayerScript.Inventory.GetItemData(changeEvent.ChangedItem.name);
        InventoryDisplayItems[index].HUDSetQuantity(item);
    }

    private int GetDisplayIndex(ItemType type)
    {
        // Matches on the asset name; any other name yields -1.
        switch (type.name)
        {
            case "Stone":
                return STONE;
            case "Light Berry":
                return BAIT;
            case "Sticky Fruit":
                return STICKY;
            case "Pungent Fruit":
                return STINKY;
            default:
                return -1;
        }
    }

    private void onShowAutosaveIcon(EventNotifier.Event e)
    {
        if (((SaveGameEvent)e).ShowAutosaveIcon)
        {
            AutosaveIcon.Show();
        }
    }

    private void onOptionValueChanged(EventNotifier.Event e)
    {
        OptionsValueChangedEvent evt = (OptionsValueChangedEvent) e;

        if (evt.OptionName == "SPEED_TIMER")
        {
            updateTimerDisplays();
        }
    }

    private void updateTimerDisplays()
    {
        // Reads the stored int with a default of 0 and casts it to the enum; a value matching
        // neither case below changes nothing.
        SpeedrunTimerSettings option = (SpeedrunTimerSettings)PlayerPrefs.GetInt("SPEED_TIMER", 0);

        switch (option)
        {
            case SpeedrunTimerSettings.Off:
            
                if (_speedrunTimerRef != null)
                {
                    Destroy(_speedrunTimerRef.gameObject);
                    _speedrunTimerRef = null;
                }
                
                break;

            case SpeedrunTimerSettings.On:

                if (_speedrunTimerRef == null)
                {
                    // Created once and reused; later calls only reposition the existing instance.
                    _speedrunTimerRef = Instantiate(SpeedrunTimerPrefab);
                    _speedrunTimerRef.transform.SetParent(SpeedrunTimerParent);
                }

                updateSpeedrunTimerPosition();
                break;
        }
    }

    private void updateSpeedrunTimerPosition()
    {
        // Priority: the double-boss layout (SkullGroup2 active), then the big minimap, then the
        // default spot.
        if (SkullGroup2 != null && SkullGroup2.activeInHierarchy)
        {
            _speedrunTimerRef.RectTrans.anchoredPosition = DoubleBossSpeedrunTimerPos;
        }
        else if (Minimap != null && Minimap.BigMinimapMode)
        {
            _speedrunTimerRef.RectTrans.anchoredPosition = MinimapBigSpeedrunTimerPos;
        }
        else
        {
            _speedrunTimerRef.RectTrans.anchoredPosition = DefaultSpeedrunTimerPos;
        }

        // SetParent keeps the world transform by default, which can leave a non-unit local scale
        // under a scaled canvas; this resets it.
        _speedrunTimerRef.RectTrans.localScale = new Vector3(1, 1, 1);
    }

    private void onBossStateChanged()
    {
        // Reruns the full preference check, which also repositions an existing timer for the new
        // boss layout.
        updateTimerDisplays();
    }
}
