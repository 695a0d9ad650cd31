/*
 * Runs the level-up sequence. Show starts two delay timers for the header and panel appear
 * animations, starts the slot panel, plays the sound and ducks the music. When the slot panel
 * reports its slots done, a third timer calls Hide, which plays both disappear animations. Each
 * disappear callback sets its own flag, and OnFinishedCallback fires once both are set, in either
 * order. All three timers advance only in FixedUpdate.
 */
using UnityEngine;

[RequireComponent( typeof( AudioSource ) )]
public class LevelUpPanel : MonoBehaviour, MenuController {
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

	
	private void Awake() {
		Header.OnDisappearCompleteCallback += onHeaderDisappearDone;
		SlotMachinePanel.OnDisappearCompleteCallback += onPanelDisappearDone;

		SlotMachinePanel.OnSlotsDoneCallback += onSlotsDone;

		// The delays are read once here, so later edits to these fields don't change the timers.
		_headerDelayTimer = new Timer( HeaderAppearDelay, false, false, onHeaderAppear );
		_panelDelayTimer = new Timer( PanelAppearDelay, false, false, onPanelAppear );
		_hideDelayTimer = new Timer( HideDelay, false, false, Hide );

		_audioSource = GetComponent<AudioSource>();
	}

	public void Show() {
		// Cleared so that a repeated Show again waits for both disappear callbacks.
		_headerDisappearDone = false;
		_panelDisappearDone = false;

		//delayed appear triggers
		_headerDelayTimer.resetAndStart();
		_panelDelayTimer.resetAndStart();
		
		//show panel, it takes care of itself
		SlotMachinePanel.Show();

		//play the level up sound to coincide with the animation
		_audioSource.PlayOneShot( levelupsound, 1.0f * AudioSfxController.GetSfxVolume() );

		MusicAudioSourceController.ApplyVolumeMultiplierForDuration( MusicVolumeMultiplier, MusicFadeOutTime, MusicFadeBackInTime, MusicVolumeMultiplierDuration );
	}

	public void Hide() {
		Header.Animator.Play( HeaderDisappearAnimation );
		SlotMachinePanel.Animator.Play( PanelDisappearAnimation );
	}

	/// <summary>
	/// These MenuController members do nothing; InputEnabled always reports true.
	/// </summary>
	public void EnableInput() { }

	public void DisableInput() { }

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
			// OnFinishedCallback must be assigned before the panel disappears, as it is invoked
			// without a null check.
			OnFinishedCallback();
		}
	}
	
	private void onPanelDisappearDone() {
		//both early and after
		_panelDisappearDone = true;
		//if both have triggered, its really done
		if ( _headerDisappearDone && _panelDisappearDone ) {
			OnFinishedCallback();
		}
	}
}
