/*
 * Binds two inventory menu rows to global on/off switches. When the menu opens, both switch states
 * are copied into their indicators, with on as the default for a missing switch, and the Pip aura
 * label is filled. The menu's highlight callback records which toggle, if any, the cursor is on
 * and shows the button hint. FixedUpdate then flips that switch on confirm. It updates the
 * indicator, the stored switch and the sound together, so the three never disagree.
 */
using UnityEngine;

//controls toggles for the health potion and chest detection switches
public class InventoryToggles : MonoBehaviour {
	//health potion
	public InspectionMenuElement HealthPotionElement;
	public ToggleIndicator HealthPotionToggle;
	public const string HealthPotionGlobalSwitch = "health_potion_on";

	//chest detection
	public InspectionMenuElement ChestDetectionElement;
	public ToggleIndicator ChestDetectionToggle;
	public const string ChestDetectionGlobalSwitch = "chest_detection_on";

	public TMPro.TMP_Text PipAuraText;

	//shows and hides button UI
	public GameObject ToggleButtonUI;

	private ToggleIndicator _currentToggle;


	private void Awake() {
		InspectionMenu currentMenu = GetComponent<InspectionMenu>();

		// Needs an InspectionMenu on the same GameObject; without one the subscription fails here.
		currentMenu.OnChangeHighlightCallback += OnCurrentElementChanged;
		currentMenu.OnShowCallback += OnShow;
	}

	public void OnShow() {
		bool healthPotionToggled = GlobalStats.GetSwitchState( HealthPotionGlobalSwitch, true );
		HealthPotionToggle.Toggle( healthPotionToggled, false );

		bool chestDetectionToggled = GlobalStats.GetSwitchState( ChestDetectionGlobalSwitch, true );
		ChestDetectionToggle.Toggle( chestDetectionToggled, false );

		// The label is optional. It is blanked when Pip is dead or has no aura, so an earlier aura
		// name never lingers.
		if ( PipAuraText != null ) {
			if ( PlayerReference.PipAlive ) {
				PipAuraType pipType = PlayerReference.PipScript.CurrentAura;

				if ( pipType != null ) {
					PipAuraText.text = LocalizationManager.GetLocalizedText( pipType.DisplayName, "Inventory Panel - Pip Info" );
				} else {
					PipAuraText.text = "";
				}
			} else {
				PipAuraText.text = "";
			}
		}
	}

	//callback called when inspection menu changes its highlighted (selected) element
	public void OnCurrentElementChanged(InspectionMenuElement newElement) {
		//scan through elements and update the current toggle
		if ( newElement == HealthPotionElement ) {
			_currentToggle = HealthPotionToggle;
			ToggleButtonUI.SetActive( true );
		} else if ( newElement == ChestDetectionElement ) {
			_currentToggle = ChestDetectionToggle;
			ToggleButtonUI.SetActive( true );
		} else {
			// Any other element clears the current toggle, which makes confirm input do nothing
			// and hides the button hint.
			_currentToggle = null;
			ToggleButtonUI.SetActive( false );
		}
	}


	private void FixedUpdate() {
		//toggle highlighted element on input
		if ( _currentToggle != null && InputHelper.Confirm ) {
			if ( _currentToggle == HealthPotionToggle ) {
				// The state is re-read from GlobalStats rather than the indicator. The new value
				// is its negation: a stored true, or a missing switch defaulting to true, sets
				// both indicator and switch to false and plays the off sound.
				bool healthPotionToggled = GlobalStats.GetSwitchState( HealthPotionGlobalSwitch, true );

				_currentToggle.Toggle( !healthPotionToggled, true );
				GlobalStats.SetSwitchState( HealthPotionGlobalSwitch, !healthPotionToggled );

				if ( !healthPotionToggled ) {
					MenuAudioSfxHelper.PlayInventoryToggleOn();
				} else {
					MenuAudioSfxHelper.PlayInventoryToggleOff();
				}
			} else if ( _currentToggle == ChestDetectionToggle ) {
				bool chestDetectionToggled = GlobalStats.GetSwitchState( ChestDetectionGlobalSwitch, true );

				_currentToggle.Toggle( !chestDetectionToggled, true );
				GlobalStats.SetSwitchState( ChestDetectionGlobalSwitch, !chestDetectionToggled );

				if ( !chestDetectionToggled ) {
					MenuAudioSfxHelper.PlayInventoryToggleOn();
				} else {
					MenuAudioSfxHelper.PlayInventoryToggleOff();
				}
			}
		}
	}
}
