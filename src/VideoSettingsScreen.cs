/*
 * Settings screen for display options. Each option button steps an OptionsValues key by clicks or
 * left/right input, plays a sound, and rewrites its label as a localized prefix plus the option's
 * current display suffix. The prefixes are taken from the labels' starting text in Start, so the
 * labels must hold their keys when the screen starts. A brightness slider maps to the stored
 * brightness. While the FPS or lock-resolution button has focus, an info panel shows, and the info
 * input pushes a confirmation screen with detail text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VideoSettingsScreen : ScreenState
{
	// Use this for initialization
	private void Start()
	{
		// getSource returns null, so every lookup on this screen passes a null source.
		string source = getSource();

		if ( FullscreenButton != null )
		{
			// Reads the label's starting text as the key. Running this after the label has been
			// rewritten would look up the built string instead.
			_fullscreenPrefix = LocalizationManager.GetLocalizedText( FullscreenText.text, source );
			updateFullscreenText();
		}

		if ( ResolutionButton != null )
		{
			_resolutionPrefix = LocalizationManager.GetLocalizedText( ResolutionText.text, source );
			updateResolutionText();
		}

		if ( VsyncButton != null )
		{
			_vsyncPrefix = LocalizationManager.GetLocalizedText( VsyncText.text, source );
			updateVsyncText();
		}
		
		if( FPSButton != null )
		{
			_fpsPrefix = LocalizationManager.GetLocalizedText( FPSText.text, source );
			updateFpsText();
		}

		if( LockResButton != null )
		{
			_lockResPrefix = LocalizationManager.GetLocalizedText( LockResText.text, source );
			updateLockResText();
		}
		
		if( CameraShakeButton != null )
		{
			_cameraShakePrefix = LocalizationManager.GetLocalizedText( CameraShakeText.text, source );
			updateCameraShakeText();
		}

		// Brightness is read from the PlayerPrefs key BRIGHT, default 10, on a 0 to 20 scale.
		setupSliderWithValue( BrightnessSlider, PlayerPrefs.GetInt( "BRIGHT", 10 ) );
	}

	private void setupSliderWithValue( Slider slider, int value )
	{
		slider.minValue = 0;
		// Slider steps count increments, using integer division. For example, BrightnessIncrement
		// 2 gives steps 0 to 10, a stored 10 lands on step 5, and Changed_Brightness multiplies
		// back to 10.
		slider.maxValue = 20 / BrightnessIncrement;

		slider.value = value / BrightnessIncrement;
	}

	public void Changed_Brightness()
	{
		// _didOpen stays false until the first FixedUpdate, so the slider value set during Start
		// plays no sound and writes no brightness.
		if ( _didOpen )
		{
			MenuAudioSfxHelper.PlaySettingChanged();

			int delta = Mathf.RoundToInt( BrightnessSlider.value * BrightnessIncrement );

			OptionsValues.ChangeBrightness( delta, true );
		}
	}

	private void FixedUpdate()
	{
		if ( !_didOpen || !GamepadNav.enabled )
			_didOpen = true;

		// Left and right only cycle a value while no vertical navigation is held, so diagonal
		// input changes no setting.
		if ( AllowLeftRightCycling && !InputHelper.MenuNavDown && !InputHelper.MenuNavUp)
		{
			if ( InputHelper.MenuNavLeft )
			{
				checkNav( -1 );
			}
			else if ( InputHelper.MenuNavRight )
			{
				checkNav( 1 );
			}
		}

		// The panel animates in once when focus reaches the FPS or lock-resolution button and out
		// once when focus leaves. _infoPanelOn stops each animation from rerunning every step.
		if( GamepadNav.Current == FPSButton || GamepadNav.Current == LockResButton )
		{
			if( !_infoPanelOn )
			{
				_infoPanelOn = true;
				InfoPanel.RunAnim();
			}

			if ( InputHelper.MenuInfo )
			{
				// Detail text is localized with this GameObject's name as the source, and both
				// details use FpsDetailFontSize.
				ConfirmationPanelScreen panel = PushScreen( "Confirmation Panel" ) as ConfirmationPanelScreen;

				if( GamepadNav.Current == FPSButton )
				{
					panel.PreLocalizedText = LocalizationManager.GetLocalizedText( FpsDetailText, this.gameObject.name );
					panel.ConfirmButtonText = FpsDetailConfirmText;
				}
				else
				{
					panel.PreLocalizedText = LocalizationManager.GetLocalizedText( LockResDetailText, this.gameObject.name );
					panel.ConfirmButtonText = LockResDetailConfirmText;
				}

				panel.messageText.fontSize = FpsDetailFontSize;
			}
		}
		else
		{
			if( _infoPanelOn )
			{
				_infoPanelOn = false;
				InfoPanel.RunAnimInverse();
			}
		}
	}

	/// <summary>
	/// Only the focused option changes, and each branch is skipped for an unassigned button.
	/// </summary>
	private void checkNav( int dir )
	{
		if ( FullscreenButton != null && GamepadNav.Current == FullscreenButton )
		{
			setFullscreenOption( dir );
		}
		else if ( ResolutionButton != null && GamepadNav.Current == ResolutionButton )
		{
			setResolutionOption( dir );
		}
		else if ( VsyncButton != null && GamepadNav.Current == VsyncButton )
		{
			setVsyncOption( dir );
		}
		else if( FPSButton != null && GamepadNav.Current == FPSButton )
		{
			setFpsOption( dir );
		}
		else if( LockResButton != null && GamepadNav.Current == LockResButton )
		{
			setLockResOption( dir );
		}
		else if ( CameraShakeButton != null && GamepadNav.Current == CameraShakeButton )
		{
			setCameraShakeOption( dir );
		}
	}
	
	/// <summary>
	/// Clicks always step forward by one; stepping back comes only from left input through
	/// checkNav.
	/// </summary>
	public void Click_Fullscreen()
	{
		setFullscreenOption( 1 );
	}

	public void Click_Resolution()
	{
		setResolutionOption( 1 );
	}

	public void Click_Vsync()
	{
		setVsyncOption( 1 );
	}

	public void Click_Fps()
	{
		setFpsOption(1);
	}

	public void Click_LockRes()
	{
		setLockResOption(1);
	}
	
	public void Click_CameraShake()
	{
		setCameraShakeOption(1);
	}

	public void Click_Back()
	{
		PopScreen();
	}

	private void setFullscreenOption( int dir )
	{
		MenuAudioSfxHelper.PlaySettingChanged();

		OptionsValues.ChangeValue( "FULLSCREEN", dir );

		updateFullscreenText();
		// Also refreshes the resolution label, so its suffix is re-read after the fullscreen value
		// changes.
		updateResolutionText();
	}

	private void setResolutionOption( int dir )
	{
		MenuAudioSfxHelper.PlaySettingChanged();

		OptionsValues.ChangeValue( "RESOLUTION", dir );

		updateResolutionText();
	}

	private void setVsyncOption( int dir )
	{
		MenuAudioSfxHelper.PlaySettingChanged();

		OptionsValues.ChangeValue( "VSYNC", dir );

		updateVsyncText();
	}

	private void setFpsOption( int dir )
	{
		MenuAudioSfxHelper.PlaySettingChanged();

		OptionsValues.ChangeValue( "FPS", dir );

		updateFpsText();
	}

	private void setLockResOption( int dir )
	{
		MenuAudioSfxHelper.PlaySettingChanged();
		
		OptionsValues.ChangeValue( "LOCK_RES", dir );

		updateLockResText();
	}

	private void setCameraShakeOption( int dir )
	{
		MenuAudioSfxHelper.PlaySettingChanged();

		OptionsValues.ChangeValue( "CAM_SHAKE", dir );

		updateCameraShakeText();
	}

	public override void PopScreen()
	{
		// Every exit through PopScreen, including Click_Back, plays the dismiss sound before the
		// base screen logic runs.
		MenuAudioSfxHelper.PlaySettingsMenuDismissed();

		base.PopScreen();
	}

	private void updateFullscreenText()
	{
		FullscreenText.text = ( _fullscreenPrefix + " " 
			+ LocalizationManager.GetLocalizedText( OptionsValues.GetDisplaySuffix( "FULLSCREEN" ), getSource() ) );
	}

	private void updateResolutionText()
	{
		// Unlike the other labels, the resolution suffix is shown as is, without a localization
		// lookup.
		ResolutionText.text = ( _resolutionPrefix + " " + OptionsValues.GetDisplaySuffix( "RESOLUTION" ) );
	}

	private void updateVsyncText()
	{
		VsyncText.text = ( _vsyncPrefix + " "
			+ LocalizationManager.GetLocalizedText( OptionsValues.GetDisplaySuffix( "VSYNC" ), getSource() ) );
	}

	private void updateFpsText()
	{
		FPSText.text = ( _fpsPrefix + " "
			+ LocalizationManager.GetLocalizedText( OptionsValues.GetDisplaySuffix( "FPS" ), getSource() ) );
	}

	private void updateLockResText()
	{
		LockResText.text = ( _lockResPrefix + " "
			+ LocalizationManager.GetLocalizedText( OptionsValues.GetDisplaySuffix( "LOCK_RES" ), getSource() ) );
	}

	private void updateCameraShakeText()
	{
		CameraShakeText.text = ( _cameraShakePrefix + " "
			+ LocalizationManager.GetLocalizedText( OptionsValues.GetDisplaySuffix( "CAM_SHAKE" ), getSource() ) );
	}

	private string getSource()
	{
		return null;
	}

	public Button FullscreenButton;
	public Button ResolutionButton;
	public Button VsyncButton;
	public Button FPSButton;
	public Button LockResButton;
	public Button CameraShakeButton;

	public TMP_Text FullscreenText;
	public TMP_Text ResolutionText;
	public TMP_Text VsyncText;
	public TMP_Text FPSText;
	public TMP_Text LockResText;
	public TMP_Text CameraShakeText;

	private string _fullscreenPrefix;
	private string _resolutionPrefix;
	private string _vsyncPrefix;
	private string _fpsPrefix;
	private string _lockResPrefix;
	private string _cameraShakePrefix;
	
	public Slider BrightnessSlider;

	private bool _didOpen = false;

	public int BrightnessIncrement = 1;

	public bool AllowLeftRightCycling = true;

	public UISimpleAnim InfoPanel;
	[TextArea]
	public string FpsDetailText;
	[TextArea]
	public string LockResDetailText;
	public string FpsDetailConfirmText = "OK";
	public float FpsDetailFontSize = 12f;
	public string LockResDetailConfirmText = "OK";
	private bool _infoPanelOn = false;
}
