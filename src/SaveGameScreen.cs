/*
 * Offers rest, teleport and leave at a save point and reports the choice through DecisionCallback,
 * with a destination for teleports. Awake hides Save once NoMoreRestKey is on, shows Teleport when
 * the ability is owned in the current world, and subscribes to the map menu's destination event,
 * which OnDestroy removes. Choosing Teleport hides this screen and pauses under MapMenuPauseTag
 * while the map picks; onTeleportChosen then restores the screen or reports and closes. Input
 * stays off until the open animation ends, and PopScreen only starts the close animation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SaveGameScreen : ScreenState
{
	public enum SaveCallbackDecision
	{
		Rest,
		Teleport,
		Leave
	}
	public delegate void SavePanelDecisionDelegate(SaveCallbackDecision decision, string param);
	public TMP_Text PromptText;
	public TMP_Text SaveText;
	public TMP_Text LeaveText;
	public Button SaveButton;
	public Button LeaveButton;
	[SerializeField]
	private Button _teleportButton;

	public SavePanelDecisionDelegate DecisionCallback;

	public Animator PanelAnimator;
	public string CloseAnimation;

	public MapMenuController MapMenu;
	public string MapMenuPauseTag;

	public string NoMoreRestKey = "GAVE_TWIGS_STONES";

	private SaveCallbackDecision _decision;

	protected override void Awake()
	{
		base.Awake();

		var gamepadNav = GetComponent<GamepadUINavigation>();
		gamepadNav.enabled = false; //turn on after the animation finishes

		MapMenu = GameHudScreen.Instance.MapMenu;
		MapMenu.TeleportDestinationChosen += onTeleportChosen;

		if (SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.TeleportAbility, RoomLoadingManager.GetCurrentWorldName()) > 0)
		{
			_teleportButton.gameObject.SetActive(true);
		}

		// UI changing if (some global/secret space switch) telling the player has ALREADY rested
		// before, don't display rest anymore to the player. Just "teleport" and "quit"
		if (GlobalStats.GetSwitchState(NoMoreRestKey, false))
		{
			SaveButton.gameObject.SetActive(false);
			// With Save hidden, the initial selection moves to Teleport if it is shown, otherwise
			// to Leave.
			GamepadNav.initialSelection = _teleportButton.gameObject.activeInHierarchy ? _teleportButton : LeaveButton;
		}

		// Tutorial events can highlight Teleport or press it as if clicked.
		GlobalEvents.Listen("TUTORIAL_GO_TELE", this, onHighlightTeleport);
		GlobalEvents.Listen("TUTORIAL_OPEN_TELE", this, onSelectTeleport);
	}

	private void OnDestroy()
	{
		MapMenu.TeleportDestinationChosen -= onTeleportChosen;
	}

	public override void PopScreen()
	{
		PanelAnimator.Play(CloseAnimation);
	}

	// animation callbacks
	private void OnOpenAnimDone()
	{
		var gamepadNav = GetComponent<GamepadUINavigation>();
		gamepadNav.enabled = true; //enable input now that animation is done
	}

	private void OnCloseAnimDone()
	{
		base.PopScreen();
	}

	private void onTeleportChosen(string destination)
	{
		// An empty destination or the current room brings this screen and its input back without
		// reporting a decision.
		if (destination.IsEmpty() ||
			destination == RoomLoadingManager.GetCurrentRoomName()) //this is the ame scene, don't bother
		{
			canvas.gameObject.SetActive(true);
			GamepadNav.enabled = true;
		}
		else
		{
			_decision = SaveCallbackDecision.Teleport;
			DecisionCallback?.Invoke(_decision, destination);
			PopScreen();
		}
	}

	public void Click_Save()
	{
		_decision = SaveCallbackDecision.Rest;
		// DecisionCallback is called without a null check here and in Click_Cancel, so it must be
		// assigned first.
		DecisionCallback(_decision, string.Empty);
		PopScreen();
	}

	public void Click_Teleport()
	{
		if (SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.TeleportAbility, RoomLoadingManager.GetCurrentWorldName()) > 0)
		{
			MapMenu.CurrentDisplayMode = MapMenuController.DisplayMode.Teleport;
			PauseController.UserPause(MapMenuPauseTag);
			canvas.gameObject.SetActive(false);
			GamepadNav.enabled = false;
		}
		else
		{
			// Without the ability only the stored decision changes; nothing is reported and the
			// screen stays open.
			_decision = SaveCallbackDecision.Leave;
		}
	}

	public void Click_Cancel()
	{
		_decision = SaveCallbackDecision.Leave;
		DecisionCallback(_decision, string.Empty);
		PopScreen();
	}
	private void onHighlightTeleport(EventNotifier.Event e)
	{
		GamepadNav.Current = _teleportButton;
	}
	private void onSelectTeleport(EventNotifier.Event e)
	{
		Click_Teleport();
	}
}
