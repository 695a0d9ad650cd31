/*
 * Runs the rest-point panel, where the player chooses rest, teleport or leave, and reports the
 * choice through DecisionCallback. Show picks one of two button layouts depending on whether the
 * current world has the teleport ability, then plays the open animation; OnOpenAnimDone then shows
 * the confirmation panel. A selection records the decision and whether the close is final. Hide
 * then plays the close animation, and OnCloseAnimDone either reports the decision or opens the map
 * in teleport mode. The map's TeleportDestinationChosen event then either reopens the panel or
 * reports a teleport.
 */
using UnityEngine;

public class SavePanelController : MonoBehaviour, MenuController, IPausable
{
    public ConfirmationPanel Panel;

    public Animator PanelAnimator;

    public SavePanelController.SavePanelDecisionDelegate DecisionCallback;

    public string OpenAnimation;

    public string CloseAnimation;

    public GameObject[] WithTeleportNavElements;

    public GameObject[] NoTeleportNavElements;

    public GameObject WithTeleportParentObj;

    public GameObject NoTeleportParentObj;

    public MapMenuController MapMenu;

    public string MapMenuPauseTag;

    private const int REST = 0;

    private const int ATTEMPT_TELEPORT = 1;

    private const int LEAVE = 2;

    private SavePanelController.SaveCallbackDecision _decision;

    /// <summary>
    /// True when closing should end with a decision, and false when closing should lead to the
    /// teleport map. Show resets it to false.
    /// </summary>
    private bool _finalClose;

    public bool InputEnabled
    {
        get
        {
            return true;
        }
    }

    private void Awake()
    {
        this.Panel.ActionCallback += this.onSelection;
        this.MapMenu.TeleportDestinationChosen += this.onTeleportChosen;
    }

    public void Show()
    {
        this._finalClose = false;
        // The two layouts differ in button count, so the meaning of each index in onSelection
        // depends on this same check.
        if (SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.TeleportAbility, RoomLoadingManager.GetCurrentWorldName()) > 0)
        {
            this.WithTeleportParentObj.SetActive(true);
            this.NoTeleportParentObj.SetActive(false);
            this.Panel.NavigationElements = this.WithTeleportNavElements;
        }
        else
        {
            this.NoTeleportParentObj.SetActive(true);
            this.WithTeleportParentObj.SetActive(false);
            this.Panel.NavigationElements = this.NoTeleportNavElements;
        }
        this.PanelAnimator.Play(this.OpenAnimation);
    }

    public void Hide()
    {
        this.Panel.Hide();
        this.PanelAnimator.Play(this.CloseAnimation);
    }

    public void EnableInput()
    {
    }

    public void DisableInput()
    {
    }

    private void OnOpenAnimDone()
    {
        this.Panel.Show();
    }

    private void OnCloseAnimDone()
    {
        if (this._finalClose)
        {
            if (this.DecisionCallback != null)
            {
                // Rest and Leave pass a null param here; only onTeleportChosen passes a
                // destination.
                this.DecisionCallback(this._decision, null);
            }
        }
        else
        {
            this.MapMenu.CurrentDisplayMode = MapMenuController.DisplayMode.Teleport;
            PauseController.UserPause(this.MapMenuPauseTag);
        }
    }

    private void onSelection(bool confirmed)
    {
        // Index 0 is Rest and 2 is Leave. Index 1 is Teleport when the world has the ability and
        // Leave otherwise, matching the layout that Show picked.
        int currentIndex = this.Panel.CurrentIndex;
        if (currentIndex == 0)
        {
            this._decision = SavePanelController.SaveCallbackDecision.Rest;
            this._finalClose = true;
        }
        else if (currentIndex != 1)
        {
            if (currentIndex == 2)
            {
                this._decision = SavePanelController.SaveCallbackDecision.Leave;
                this._finalClose = true;
            }
        }
        else if (SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.TeleportAbility, RoomLoadingManager.GetCurrentWorldName()) > 0)
        {
            this.Hide();
        }
        else
        {
            this._decision = SavePanelController.SaveCallbackDecision.Leave;
            this._finalClose = true;
        }
        this.Hide();
    }

    private void onTeleportChosen(string destination)
    {
        // An empty destination, or the room the player is already in, reopens the panel instead of
        // teleporting.
        if (destination.IsEmpty() || destination == RoomLoadingManager.GetCurrentRoomName())
        {
            this.Show();
        }
        else
        {
            this._decision = SavePanelController.SaveCallbackDecision.Teleport;
            if (this.DecisionCallback != null)
            {
                this.DecisionCallback(this._decision, destination);
            }
        }
    }

    public enum SaveCallbackDecision
    {
        Rest,
        Teleport,
        Leave
    }

    public delegate void SavePanelDecisionDelegate(SavePanelController.SaveCallbackDecision decision, string param);
}
