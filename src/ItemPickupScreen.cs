/*
 * A modal screen announcing a picked-up item. Creating it pauses the game under its own tag.
 * PrepareToShow fills localized text and the icon, plays an optional fanfare, ducks the music and
 * places the panel. Confirm navigation stays off until the interact timer fires. PopScreen only
 * starts the close animation; its event then resumes the game, really pops the screen and runs any
 * queued tutorial.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemPickupScreen : ScreenState {
	public TMP_Text ItemNameText;
	public TMP_Text ItemDescriptionText;
	public Image ItemIconImage;

	public string HeaderString = "You've found the _NAME_!";

	public RectTransform PickupPanel;

	public Animator PanelAnimator;
	public string CloseAnimation;

	public RectTransform ConfirmIconParent;
	public float ConfirmIconParentX = 234.1f;

	public ControlsImage ConfirmIconImage;
	public UISimpleAnim ConfirmIconAnim;

	public float MusicVolumeMultiplier = 0.45f;
	public float MusicFadeBackInTime = 0.25f;
	public float MusicFadeOutTime;
	public float MusicVolumeMultiplierDuration = 2.4f;

	public const string PAUSE_TAG = "NEW_ITEM";

	public float InteractAfterFanfareBuffer = -0.15f;
	private Timer _canInteractTimer;

	private TutorialSequenceData _tutorialToShow;

	protected override void Awake() {
		base.Awake();

		// Navigation starts disabled; only EnableInteract, called by the timer, turns it back on.
		GetComponent<GamepadUINavigation>().enabled = false;

		_canInteractTimer = new Timer( 0.5f, false, true, EnableInteract );

		PauseController.UserPause( PAUSE_TAG );
	}

	public override void PopScreen() {
		PanelAnimator.Play( CloseAnimation );
	}

	private void FixedUpdate() {
		_canInteractTimer.update();

		// Re-applied every fixed step, pinning the confirm icon's x to the configured value.
		ConfirmIconParent.SetAnchoredX( ConfirmIconParentX );
	}

	private void EnableInteract() {
		GetComponent<GamepadUINavigation>().enabled = true;

		if ( ConfirmIconAnim != null ) {
			ConfirmIconAnim.RunAnim();
		}
		if ( ConfirmIconImage != null ) {
			ConfirmIconImage.Animation = UITMPTagParser.AnimationType.Timed;
		}
	}

	private void OnOpenAnimDone() {
	}

	//called by animation
	private void OnCloseAnimDone() {
		// Must use the same tag as the UserPause call in Awake.
		PauseController.UserResume( PAUSE_TAG );

		base.PopScreen();

		if ( _tutorialToShow != null ) {
			TutorialManager.RunTutorial( _tutorialToShow );
		}
	}


	public void Click_Ok() {
		PopScreen();
	}

	public void PrepareToShow(string name, string description, Sprite uiSprite, AudioClip fanfare, TutorialSequenceData tutorialToShow, UpgradeType upgrade = null ) {
		// getSource always returns null, so every lookup here passes a null source.
		string header = LocalizationManager.GetLocalizedText( HeaderString, getSource( name ) );
		header = header.Replace( "_NAME_", LocalizationManager.GetLocalizedText( name, getSource( name ) ) );
		ItemNameText.text = header;

		string localizedDescription = LocalizationManager.GetLocalizedText( description, getSource( name ) );
		if ( upgrade != null ) {
			localizedDescription = upgrade.FillInText( localizedDescription );
		}

		if ( fanfare != null ) {
			AudioSfxController.Play2dSfx( fanfare, 0.75f, AudioSfxController.SfxType.Unique );

			//disable interact for the fanfare duration
			_canInteractTimer.reset( Mathf.Max( fanfare.length + InteractAfterFanfareBuffer, 0.25f ) ); //at least 0.25s
			_canInteractTimer.start();
		}

		MusicAudioSourceController.ApplyVolumeMultiplierForDuration( MusicVolumeMultiplier, MusicFadeOutTime, MusicFadeBackInTime, MusicVolumeMultiplierDuration );

		ItemDescriptionText.text = localizedDescription;
		UITMPTagParser tmpParser = ItemDescriptionText.GetComponent<UITMPTagParser>();

		tmpParser.SetText( localizedDescription );
		tmpParser.ConfigureNoLocalize();

		ItemIconImage.sprite = uiSprite;

		// When the player is below world y 0, the panel's anchors and pivot move to top centre, 30
		// units down, with a size of 500 by 0. Otherwise only the y is set to 30, and the anchors
		// are left as they are.
		if (PlayerReference.Transform.position.y < 0f) {
			PickupPanel.anchorMin = new Vector2(0.5f, 1.0f);
			PickupPanel.anchorMax = new Vector2(0.5f, 1.0f);
			PickupPanel.pivot = new Vector2(0.5f, 1.0f);
			PickupPanel.anchoredPosition = (Vector2)new Vector3(0.0f, -30.0f, 0.0f);
			PickupPanel.sizeDelta = new Vector2(500.0f, 0.0f);
		} else {
			PickupPanel.anchoredPosition = (Vector2)new Vector3(0.0f, 30.0f, 0.0f);
		}

		// Held until OnCloseAnimDone, which runs it after the screen pops.
		_tutorialToShow = tutorialToShow;
	}

	private string getSource( string itemName ) {
		return null;
	}
}
