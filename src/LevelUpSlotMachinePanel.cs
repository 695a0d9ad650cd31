using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;

//handles behavior for all three slots
public class LevelUpSlotMachinePanel : LevelUpUIElement {
	public levelup_slot[] Slots;

	public float ConfirmDelay = 0.2f;

	//moves the highlight over the current slot
	public AnchoredPositionLerper SelectionHighlight;

	public GameObject LuckyIndicator;

	public float LuckyDuration = 1.0f;
	public TMP_Text ResultText;

	public string TextAppearAnimation;


	public LevelUpPanel.UICallback OnSlotsDoneCallback;

	public Animator WheelBgAnim;

	public UnityEvent OnIncrementSlot;
	public UnityEvent OnActivateNextSlot;



	private bool _interactable;

	//index of the slot that can be interacted with
	private int _currentSlot;

	private Timer _confirmDelayTimer;

	private Timer _luckyTimer;
	private bool _needsLucky;

	private int _finalizedSlots;

	private bool _needNextSlotAppear;

	//results

	private const string ALL_SAME_TEXT = "3 IN A ROW, YOU FEEL LUCKY!";
	private const string ALL_DIFF_TEXT = "ONE OF EACH, YOU FEEL LUCKY!";
	




	/// <summary>
	/// Resets the count and hooks each slot's finalize callback before resetting slots, so every
	/// slot reports back.
	/// </summary>
	public void Show() {
		_finalizedSlots = 0;

		//prepare slots
		for ( int i = 0; i < Slots.Length; i++ ) {
			Slots[i].SelectionFinalizedCallback = onSlotFinalized;
			Slots[i].ResetSlot();
		}
	}

	//drive slot machine state
	public void OnAppearComplete() {
		//add delay for interactions to start
		if ( _confirmDelayTimer == null ) {
			_confirmDelayTimer = new Timer( ConfirmDelay, false, true );
		}

		//final result delay for special dings and such
		if ( _luckyTimer == null ) {
			_luckyTimer = new Timer( LuckyDuration, false, true );
			// The lucky timer starts completed, so the wrap-up check passes when no lucky result
			// was shown.
			_luckyTimer.complete();
		}
		_needsLucky = false;


		_currentSlot = 0;

		switchActiveSlot();

		//show highlight in center instantly so it won't fly in
		highlightCurrentSlot( true );
		
		_interactable = true;
	}

	public void OnIncrementHalfway() {
		switchActiveSlot();

		// After the last slot _currentSlot equals Slots.Length, so no next slot is requested.
		bool gotoNextSlot = _currentSlot < Slots.Length;
		if(gotoNextSlot) {
			_needNextSlotAppear = true;
			return;
		}
	}
	public void OnNextSlotAppeared() {
		//move highlight now that next slot is all hyped
		highlightCurrentSlot( false );

		//delay for inputs
		_confirmDelayTimer.resetAndStart();
	}

	private void FixedUpdate() {
		//send animator speed control over to state of the displayed slot machine state
		if ( _currentSlot >= 0 && _currentSlot < Slots.Length ) {
			// The background animation speed follows the active slot as a fraction of its top
			// speed, and stops once all slots are used.
			WheelBgAnim.speed = Slots[_currentSlot].CurrentSpeed / Slots[_currentSlot].MaxSpinSpeed;
		} else {
			WheelBgAnim.speed = 0;
		}

		if ( !_interactable ) {
			return;
		}

		//timers must tick
		_confirmDelayTimer.update();
		_luckyTimer.update();
		
		//respond to input
		if(_needNextSlotAppear) {
			_needNextSlotAppear = false;
			OnActivateNextSlot.Invoke();
			return;
		}


		if ( _confirmDelayTimer.Completed && InputHelper.Confirm ) {
			// While slots remain, confirm stops the current one; after the last, it runs the
			// wrap-up.
			if ( _currentSlot < Slots.Length ) {
				incrementSlot();
			} else {
				updateTailEnd();
			}
		}
	}

	private void incrementSlot() {
		Slots[_currentSlot].Select();

		//next slot
		_currentSlot++;

		//time to see the next slot spin up
		_confirmDelayTimer.reset();
		// The confirm timer stays paused until OnNextSlotAppeared restarts it, so input waits for
		// the next slot.
		_confirmDelayTimer.Paused = true;

		//cover up the highlight;
		SelectionHighlight.gameObject.SetActive( false );
	}

	//called when slots are all done
	private void updateTailEnd() {
		//after results, wrap up stuff on input
		if ( !_needsLucky && _luckyTimer.Completed && _finalizedSlots >= 3 ) {
			_interactable = false;

			//hide lucky indicator
			LuckyIndicator.gameObject.SetActive( false );

			OnSlotsDoneCallback();
		}
	}

	private void showLucky() {
		_needsLucky = false;
		_luckyTimer.resetAndStart();

		LuckyIndicator.gameObject.SetActive( true );
		ResultText.GetComponent<Animator>().Play( TextAppearAnimation );
	}

	private void switchActiveSlot() {
		for ( int i = 0; i < Slots.Length; i++ ) {
			// Only the current slot stays active; once all are used, every slot is switched off.
			Slots[i].gameObject.SetActive( _currentSlot == i );
		}
	}

//slot machine sliding stuff

	private void highlightCurrentSlot(bool immediate) {
		// Past the last slot there is no target, so the highlight is hidden.
		levelup_slot currentSlot = ( _currentSlot < Slots.Length ) ? Slots[_currentSlot] : null;

		//show highlight only over a valid slot
		if ( currentSlot != null ) {
			SelectionHighlight.gameObject.SetActive( true );

			//on first slot, immediately

			if ( immediate ) {
				( SelectionHighlight.transform as RectTransform ).anchoredPosition = ( currentSlot.transform as RectTransform ).anchoredPosition;
			}
			SelectionHighlight.TargetPos = ( currentSlot.transform as RectTransform ).anchoredPosition;

			//start slot machine's motion as well
			currentSlot.StartMotion();
		} else {
			//hide position indicator
			SelectionHighlight.gameObject.SetActive( false );
		}
	}

	private bool allTheSame() {
		// Both checks read only the first three slots and need at least three.
		return ( Slots[0].StatIncreased == Slots[1].StatIncreased ) && ( Slots[0].StatIncreased == Slots[2].StatIncreased );
	}
	


	private bool allDifferent() {
		return ( Slots[0].StatIncreased != Slots[1].StatIncreased ) && ( Slots[0].StatIncreased != Slots[2].StatIncreased ) && ( Slots[1].StatIncreased != Slots[2].StatIncreased );
	}

	private void onSlotFinalized() {
		_finalizedSlots++;

		//if not all are done, do the transition thing
		if(_finalizedSlots < Slots.Length) {
			OnIncrementSlot.Invoke();

			return;
		}
		
		//additional time to see the results
		_confirmDelayTimer.resetAndStart();
	}
}
