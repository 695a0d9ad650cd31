/*
 * Keeps a capped number of spawner cutscenes running, starting a randomly picked idle one each
 * time a random interval runs out. It also lowers its count whenever a kill event names the
 * configured ID. StartSpawning stores the cap and interval range. On the first call it creates the
 * timer and registers the kill listener; later calls only restart the timer. FixedUpdate ticks the
 * timer only while spawning is on and the count is below the cap, so PauseSpawning freezes the
 * countdown rather than skipping spawns.
 */
using UnityEngine;

public class LamaraImmortalSpawnController : MonoBehaviour, IPausable {
	public string ImmortalBabyId = "immortal_baby";
	public Cutscene_starter[] SpawnerCutscenes;

	private int _maxCount;
	private Vector2 _intervalRange;

	private int _numSpawned;
	private bool _spawning;
	
	private Timer _spawnTimer;

	public void StartSpawning(int maxCount, Vector2 intervalRange) {
		_maxCount = maxCount;
		_intervalRange = intervalRange;

		// The cap is stored before this check, so a cap of zero or less also halts an existing
		// timer: the count can never be below it in FixedUpdate.
		if(maxCount <= 0) {
			return;
		}

		if(_spawnTimer == null) {
			_spawning = true;
			_spawnTimer = new Timer(intervalRange.RandomValue(), false, true);
			// The listener is registered only on the branch that creates the timer, so repeated
			// StartSpawning calls never add duplicate listeners.
			GlobalEvents.Listen("monsterkill", this, onMonsterKilled);
		}
		else {
			_spawnTimer.reset(intervalRange.RandomValue());
			_spawnTimer.start();
		}
	}

	public void PauseSpawning() {
		_spawning = false;
	}

	public void ResumeSpawning() {
		_spawning = true;
	}

	public void WipeSpawns() {
		for(int i = 0; i < SpawnerCutscenes.Length; i++) {
			SpawnerCutscenes[i].gameObject.SetActive(false);
		}
	}
	
	void FixedUpdate() {
		if(_spawning && _spawnTimer != null && _numSpawned < _maxCount) {
			_spawnTimer.update();
			if(_spawnTimer.Completed) {
				spawn();
				// The timer restarts even when spawn found no idle spawner, so a full set of
				// spawners simply waits one more interval.
				_spawnTimer.reset(_intervalRange.RandomValue());
				_spawnTimer.start();
			}
		}
	}

	private void spawn() {
		// The scan starts at a random index and wraps around. For example, with 4 spawners and a
		// start of 2, it checks 2, 3, 0, 1 and takes the first one that is not on.
		int startIndex = Random.Range(0, SpawnerCutscenes.Length);
		int index;

		//find one that's available
		for(int i = 0; i < SpawnerCutscenes.Length; i++) {
			index = i + startIndex;
			if(index >= SpawnerCutscenes.Length) {
				index -= SpawnerCutscenes.Length;
			}

			if(!SpawnerCutscenes[index].isON) {
				SpawnerCutscenes[index].StartManually();
				_numSpawned++;
				return;
			}
		}
	}

	private void onMonsterKilled(EventNotifier.Event e) {
		var monster = ((monsterkill)e).monsterid.GetComponent<NPCID>();
		if(monster != null && monster.ID == ImmortalBabyId) {
			// Frees one slot under the cap so a later tick can spawn again; kills of any other ID
			// leave the count unchanged.
			_numSpawned--;
		}
	}
}
