/*
 * Fires a requested number of laser mouths one after another in shuffled order. StartAttack lazily
 * builds the index list and a looping timer, shuffles the list and clamps the count. It then sets
 * the first wait to the initial delay. Each time the timer completes, onMouthAppear runs the next
 * mouth and sets a random interval before the next one, pausing the timer after the last. Halt
 * drops the timer, which stops FixedUpdate ticking it, and hides every mouth. The next StartAttack
 * then creates a fresh timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class LamaraLaserController : MonoBehaviour, IPausable {
	public LamaraLaserMouth[] Mouths;
	public Vector2 InitialDelayRange;
	public Vector2 MouthIntervalRange;

	private List<int> _mouthOrder;

	private int _currentMouthIndex;
	private int _targetCount;

	private Timer _mouthAppearTimer;

	public void StartAttack(int laserCount) {
		initialize();

		_mouthOrder.Shuffle();
		_currentMouthIndex = 0;
		// The count is clamped so no mouth fires twice in one attack; asking for 5 lasers with 3
		// mouths gives 3.
		_targetCount = Mathf.Min(laserCount, _mouthOrder.Count);

		//wait a bit before firing
		_mouthAppearTimer.reset(InitialDelayRange.RandomValue());
		_mouthAppearTimer.Loops = true;
		_mouthAppearTimer.start();
	}

	void FixedUpdate() {
		if(_mouthAppearTimer != null) {
			_mouthAppearTimer.update();
		}
	}

	public void Halt() {
		_mouthAppearTimer = null;

		//turn all mouths off
		for(int i = 0; i < Mouths.Length; i++) {
			Mouths[i].gameObject.SetActive(false);
		}
	}

	private void initialize() {
		//create mouth order list
		if(_mouthOrder == null) {
			// The list is built once and reshuffled in place on each attack, so its order changes
			// but its contents stay the same.
			_mouthOrder = new List<int>(Mouths.Length);
			for(int i = 0; i < Mouths.Length; i++) {
				_mouthOrder.Add(i);
			}
		}

		//create mouth appear timer
		if(_mouthAppearTimer == null) {
			_mouthAppearTimer = new Timer(1, true, false, onMouthAppear);
		}
	}

	private void onMouthAppear() {
		Mouths[_mouthOrder[_currentMouthIndex]].RunLaser();

		_currentMouthIndex++;
		if(_currentMouthIndex >= _targetCount) {
			_mouthAppearTimer.Paused = true;
		}
		else {
			//wait until next mouth appears
			_mouthAppearTimer.reset(MouthIntervalRange.RandomValue());
		}
	}
}
