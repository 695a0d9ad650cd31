/*
 * Counts kills and collected souls for a soul-eating gate in one scene. TrackMonster binds
 * monsters by attaching KillTrackedMonster, and kills come back through IncrementKillCount and,
 * with no soul prefab, OnMonsterKilled. Souls passed to TrackSoul drift toward this object in
 * FixedUpdate. On arrival IncrementSouls counts them and munches, advances a stage, or closes the
 * gate and sets its global switch. A room switch away from this scene resets the counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MonsterKillTracker : MonoBehaviour, IPausable {

	/// <summary>
	/// One kill-count trigger: when the kill total reaches KillsNeeded exactly, it activates
	/// TargetSwitch and/or sets the named global switch, once.
	/// </summary>
	[Serializable]
	public class SwitchCountdown
	{
		public int KillsNeeded;
		public Switch TargetSwitch;
		public string GlobalSwitchName;
		[HideInInspector] public bool Triggered = false;
	}

	public int MaxSoulsToClose = 1;
	public List<NPCBrain> trackedMonsters;
	public bool trackSceneStartMonsters;

	public Text KillCountDisplay;
	public PooledObject MonsterSoulPrefab;
	public string GlobalTrackerName;

	public bool UsesStaging;
	public SwitchCountdown[] TriggerAtCount;
	public AudioClip max_Souls_Fed_Sound;
	private int _currentStage = 1;
	private bool _atFinalStage = false;
	[SerializeField][ReadOnly] private int _monstersKilled = 0;
	[SerializeField][ReadOnly] private int _collectedSouls = 0;
	private List<PooledObject> _souls;

	private Animator _anim;
	public bool ResetTrackingOnLeaveRoom;

	private bool _isClosed = false;
	public int CurrentStage {
		get {
			return _currentStage;
		}
	}
	public bool IsClosed {
		get {
			return _isClosed;
		}
	}

	private AudioSource _audioSource;

	// Use this for initialization
	void Start () {
		_anim = GetComponent<Animator>();
		if(ResetTrackingOnLeaveRoom) {
			GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostRoomTransition);
		}
		_audioSource = GetComponent<AudioSource>();
		// If the global tracker switch is already set, the gate starts closed and tracks nothing.
		if(GlobalTrackerName != string.Empty && GlobalStats.GetSwitchState(GlobalTrackerName)) {
			_anim.Play("souleater_idle_close_anim");
			_isClosed = true;
		}
		else {
			TrackMonsters();
		}
	}

	private void TrackMonsters() {
		if(!gameObject.activeInHierarchy) {
			return;
		}
		// Works on a copy without destroyed entries, so the serialized list is untouched; the
		// scene scan adds only active brains not already listed.
		List<NPCBrain> null_check = new List<NPCBrain>(trackedMonsters);
		null_check.RemoveAll((NPCBrain brain) => { return brain == null; });
		_souls = new List<PooledObject>();
		if(trackSceneStartMonsters) {
			Scene level = gameObject.scene;
			foreach (GameObject root in level.GetRootGameObjects())
			{
				foreach(NPCBrain brain in root.GetComponentsInChildren<NPCBrain>()) {
					if(brain.gameObject.activeInHierarchy && !null_check.Contains(brain)) {
						null_check.Add(brain);
					}
				}
			}
		}

		foreach(NPCBrain brain in null_check) {
			TrackMonster(brain);
		}
	}

	private void onPostRoomTransition(EventNotifier.Event e) {
		if(RoomLoadingManager.GetCurrentRoomName() == gameObject.scene.name) {
			if(gameObject.activeInHierarchy) {
				TrackMonsters();
			}
		}
		else {
			// Leaving the scene drops the counters, the stage and any in-flight souls; kill-count
			// triggers and the closed state stay as they are.
			_monstersKilled = 0;
			_collectedSouls = 0;
			_currentStage = 1;
			_atFinalStage = false;
			if(_souls != null) {
				foreach(PooledObject soul in _souls) {
					soul.Release();
				}
				_souls.Clear();
			}
		}
	}

	void FixedUpdate () {
		//move souls
		PooledObject release = null;
		if(_souls != null) {
			// Each soul moves 0.25 units per step and counts once it is closer than 0.5, so one
			// starting 2 units away arrives on step 7. Only one soul is taken per step, and it is
			// removed after the loop because the list can't change during enumeration.
			foreach(PooledObject soul in _souls) {
				Vector3 direction = (transform.position - soul.transform.position).normalized;
				soul.transform.position = soul.transform.position + direction * 0.25f;
				if(Vector3.Distance(transform.position, soul.transform.position) < 0.5f) {
					release = soul;
					break;
				}
			}
		}
		if(release != null) {
			IncrementSouls();
			_souls.Remove(release);
			release.Release();
		}
	}

	public void SetCurrentStageData(int soulsToCollect, bool finalStage) {
		MaxSoulsToClose = soulsToCollect;
		_atFinalStage = finalStage;
	}

	private void IncrementSouls() {
		// Souls count even without an animator or after closing. Example with MaxSoulsToClose 3
		// and no staging: souls 1 and 2 play the munch, and soul 3 plays the fed sound, closes the
		// gate and sets the global switch. With staging, before the final stage, it moves to the
		// next stage instead.
		_collectedSouls++;
		if(_anim != null && !_isClosed) {
			if(_collectedSouls == MaxSoulsToClose) {
				if(max_Souls_Fed_Sound != null) {
					_audioSource.PlayOneShot(max_Souls_Fed_Sound,1f*AudioSfxController.GetSfxVolume());
				}
				if((UsesStaging && _atFinalStage) || !UsesStaging) {
					_isClosed = true;
					_anim.Play("souleater_close_anim");
					if(GlobalTrackerName != string.Empty) {
						GlobalStats.SetSwitchState(GlobalTrackerName, true);
					}
				}
				else if(UsesStaging) {
					IncrementStage();
				}
			}
			else {
				_anim.Play("souleater_munch_anim");
			}
		}
	}

	public void IncrementStage(bool finalStage = false) {
		if(UsesStaging) {
			// This only zeroes the souls; the new stage's quota and final flag come from
			// SetCurrentStageData.
			_currentStage += 1;
			_collectedSouls = 0;
		}
		else {
			Debug.LogError("Can't increment to the next stage, be sure to check UsesStaging on the kill tracker!");
		}
	}

	public void IncrementKillCount() {
		_monstersKilled += 1;
		if(KillCountDisplay != null) {
			KillCountDisplay.text = _monstersKilled.ToString();
		}
        for (int i = 0; i < TriggerAtCount.Length; i++)
        {
            // The check is exact equality, so each countdown fires at most once, on the kill that
            // reaches its count.
            if (!TriggerAtCount[i].Triggered && TriggerAtCount[i].KillsNeeded == _monstersKilled)
            {
                TriggerAtCount[i].Triggered = true;
                if (TriggerAtCount[i].TargetSwitch != null)
                    TriggerAtCount[i].TargetSwitch.Activate(true);
                if (TriggerAtCount[i].GlobalSwitchName != string.Empty)
                    GlobalStats.SetSwitchState(TriggerAtCount[i].GlobalSwitchName, true, gameObject);
            }
        }
    }

	public void OnMonsterKilled(NPCBrain monster) {
		// With a soul prefab, souls arrive through TrackSoul instead and are counted when they
		// reach the tracker.
		if(MonsterSoulPrefab == null) {
			IncrementSouls();
		}
	}

	public void TrackSoul(PooledObject soul) {
		if(_isClosed) return;
		if(!_souls.Contains(soul)) {
			_souls.Add(soul);
		}
	}

	public void TrackMonster(NPCBrain monster) {
		// KillTrackedMonster marks a bound monster, so each one is bound once. The minion callback
		// is assigned, not added, so it replaces any earlier callback.
		if(_isClosed || monster.GetComponent<KillTrackedMonster>() != null) {
			return;
		}
		monster.gameObject.AddComponent<KillTrackedMonster>().BindNPC(monster, this, MonsterSoulPrefab);
		monster.CreatedMinionCallback = onMinionCreated;
	}

	private void onMinionCreated(GameObject minion) {
		NPCBrain monster = minion.GetComponent<NPCBrain>();
		if(monster != null) {
			TrackMonster(monster);
		}
	}
}
