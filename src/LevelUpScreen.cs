using UnityEngine;

[RequireComponent( typeof( AudioSource ) )]
public class LevelUpScreen : ScreenState, MenuController {
	public LevelUpUIElement Header;
	public LevelUpSlotMachinePanel SlotMachinePanel;

	public float HeaderAppearDelay =0.1f;
	public float PanelAppearDelay =1.0f;
	public float HideDelay = 1.0f;

	public string HeaderAppearAnimation;
	public string HeaderDisappearAnimation;
	public string PanelAppearAnimation;
	public string PanelDisappearAnimation;

	public delegate void UICallback();
	

	public UICallback OnFinishedCallback;

	private Timer _headerDelayTimer;
	private Timer _panelDelayTimer;
	private Timer _hideDelayTimer;

	private bool _headerDisappearDone;
	private bool _panelDisappearDone;

	public bool InputEnabled { get { return true; } }

	public AudioClip levelupsound;

	//audioSource for playing a sfx
	private AudioSource _audioSource;

	public float MusicVolumeMultiplier = 0.45f;
	public float MusicFadeBackInTime = 0.25f;
	public float MusicFadeOutTime;
	public float MusicVolumeMultiplierDuration = 2.4f;

	/// <summary>
	/// Subscribes to header and panel events once; the timers stay idle until Show or the slot
	/// result starts them.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		Header.OnDisappearCompleteCallback += onHeaderDisappearDone;
		SlotMachinePanel.OnDisappearCompleteCallback += onPanelDisappearDone;

		SlotMachinePanel.OnSlotsDoneCallback += onSlotsDone;

		_headerDelayTimer = new Timer( HeaderAppearDelay, false, false, onHeaderAppear );
		_panelDelayTimer = new Timer( PanelAppearDelay, false, false, onPanelAppear );
		_hideDelayTimer = new Timer( HideDelay, false, false, Hide );

		//initialize audioSource
		_audioSource = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Clears both disappear flags before any animation starts, so an earlier showing can't end
	/// this one.
	/// </summary>
	public void Show() {
		_headerDisappearDone = false;
		_panelDisappearDone = false;

		//start level animation delay timers
		_headerDelayTimer.resetAndStart();
		_panelDelayTimer.resetAndStart();

		//show panel, it takes care of itself
		SlotMachinePanel.Show();

		//play the level up sound to coincide with the animation
		_audioSource.PlayOneShot( levelupsound, 1.0f * AudioSfxController.GetSfxVolume() );

		MusicAudioSourceController.ApplyVolumeMultiplierForDuration( MusicVolumeMultiplier, MusicFadeOutTime, MusicFadeBackInTime, MusicVolumeMultiplierDuration );
	}

	/// <summary>
	/// Only starts the slide out; the screen is popped when both disappear animations report done.
	/// </summary>
	public void Hide() {
		//start level slide out
		Header.Animator.Play( HeaderDisappearAnimation );
		SlotMachinePanel.Animator.Play( PanelDisappearAnimation );
	}

	public void EnableInput() { }

	public void DisableInput() { }

	/// <summary>
	/// The delay timers tick only here, so all three delays count fixed-step time.
	/// </summary>
	private void FixedUpdate() {
		_headerDelayTimer.update();
		_panelDelayTimer.update();
		_hideDelayTimer.update();
	}

	private void onHeaderAppear() {
		Header.Animator.Play( HeaderAppearAnimation );
	}

	private void onPanelAppear() {
		SlotMachinePanel.Animator.Play( PanelAppearAnimation );
	}

	//all slots have picked, slide out after a bit
	private void onSlotsDone() {
		_hideDelayTimer.resetAndStart();
	}

	private void onHeaderDisappearDone() {
		//both early and after
		_headerDisappearDone = true;
		//if both have triggered, its really done
		if ( _headerDisappearDone && _panelDisappearDone ) {
			// The screen is popped before the finished callback, which may then push another
			// level-up screen.
			PopScreen();

			OnFinishedCallback();
		}
	}
	
	/// <summary>
	/// Same join as the header handler; whichever animation finishes second pops the screen and
	/// notifies.
	/// </summary>
	private void onPanelDisappearDone() {
		//both early and after
		_panelDisappearDone = true;
		//if both have triggered, its really done
		if ( _headerDisappearDone && _panelDisappearDone ) {
			PopScreen();

			OnFinishedCallback();
		}
	}
}
