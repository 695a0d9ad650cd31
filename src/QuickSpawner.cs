/*
 * Spawns groups of prefabs when the player stands in its trigger, repeating a set number of waves
 * on a timer and optionally tying the fight to a MonsterKillTracker stage. A trigger stay arms the
 * spawn timer once. Each timer expiry spawns every listed item and re-arms the timer until
 * spawnAmount waves are out, and then may advance the stage. A named global switch records that
 * spawning happened, so the record persists. A room switch resets this state and destroys the
 * spawned objects when this room is no longer current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class QuickSpawner : MonoBehaviour, IPausable
{
	[Serializable]
	public class SpawnableWithDestination
	{
		public enum WalkDir
		{
			Left,
			Right
		}
		
		public GameObject spawnable;
		public Transform destination;
		public WalkDir InitialMoveDirection;
	}
	
	public int spawnAmount;
	public float spawnDelayTime = 1;
	public List<SpawnableWithDestination> thingsToSpawn;
	public PooledObject spawnEffect;
	public MonsterKillTracker KillTracker;
	public string GlobalSpawnerName;
	public int StageInBattle;
	public int TotalMonstersInStage;
	public string global_switch_required;
	public bool AutoIncrementStage;
	public bool IsFinalStage;

	public AudioClip spawnSound;

	Timer _spawnTimer;
	bool _hasSpawned;
	int _currentSpawnIndex;
	List<GameObject> _spawnedObjects;
	private AudioSource _audio;

    private void Awake()
    {
	    _audio = GetComponent<AudioSource>();
		// Counts the remaining waves down from spawnAmount.
		_currentSpawnIndex = spawnAmount;
		
		// With no global name the spawner starts unspent.
		if (GlobalSpawnerName != string.Empty)
		{
			_hasSpawned = GlobalStats.GetSwitchState(GlobalSpawnerName, false);
		}
		
		GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostRoomTransition);
    }

    void onPostRoomTransition(EventNotifier.Event e)
    {
	    if (GlobalSpawnerName != string.Empty)
	    {
		    _hasSpawned = GlobalStats.GetSwitchState(GlobalSpawnerName, false);
	    }
	    else
	    {
		    _hasSpawned = false;
	    }
	    
	    _currentSpawnIndex = spawnAmount;
	    // Dropping the timer cancels any wave that is still pending.
	    _spawnTimer = null;
	    if (RoomLoadingManager.GetCurrentRoomName() != gameObject.scene.name)
	    {
		    // this is not our room. nullify all enemies because their IDs might not be that meaningful anymore?
		    DespawnEntities();
	    }
    }

    void FixedUpdate () 
	{
		if (_spawnTimer != null)
		{
			_spawnTimer.update();
		}
	}
	
	void OnTriggerStay2D(Collider2D other) 
	{

		if (global_switch_required.IsEmpty() || GlobalStats.GetSwitchState(global_switch_required))
		{
            if (other.tag == "Player" && !_hasSpawned)
            {
	            // StageInBattle 0 means no stage gating; otherwise the tracker must already be at
	            // this stage.
	            if (StageInBattle == 0 || KillTracker.CurrentStage == StageInBattle)
	            {
		            // This is set before the timer is armed, so later trigger stays cannot arm it
		            // again.
		            _hasSpawned = true;
		            _spawnedObjects = new List<GameObject>();
		            _spawnTimer = new Timer(spawnDelayTime, false, true, SpawnEntities);

		            if (StageInBattle > 0)
		            {
			            KillTracker.SetCurrentStageData(TotalMonstersInStage, IsFinalStage);
		            }

		            if (!GlobalSpawnerName.IsEmpty())
		            {
			            GlobalStats.SetSwitchState(GlobalSpawnerName, true);
		            }
	            }
            }
		}
	}

	private void SpawnEntities()
	{
		if (KillTracker != null && KillTracker.IsClosed)
		{
			// a stage is already open, it is not safe to spawn anything. 
			return;
		}
		
		// Example: spawnAmount 2 spawns waves at index 2 and 1. The third expiry finds 0 and, when
		// staged with AutoIncrementStage, advances the stage; no timer is re-armed there, so
		// spawning ends.
		if (_currentSpawnIndex > 0)
        {
			--_currentSpawnIndex;
	        _spawnTimer = new Timer(spawnDelayTime, false, true, SpawnEntities);
			foreach (var itemToSpawn in thingsToSpawn)
            {
	            var spawnPos = transform.position;
	            if (itemToSpawn.destination != null)
	            {
		            spawnPos = itemToSpawn.destination.position;
	            }
	            
	           var go = Instantiate(itemToSpawn.spawnable, spawnPos, Quaternion.identity);
			   _spawnedObjects.Add(go);
			   // This ties the object to this spawner's scene rather than the active one.
			   SceneManager.MoveGameObjectToScene(go, this.gameObject.scene);
				NPCMoveForward npc = go.GetComponent<NPCMoveForward>();
				_audio.pitch = 0.32f + Random.Range(0.0f, 0.4f);
				_audio.PlayOneShot(spawnSound, Random.Range(0.75f, 0.88f) * AudioSfxController.GetSfxVolume());
				if (npc != null)
                {
					// Left walks with dir -1 and Right with 1.
					npc.dir = itemToSpawn.InitialMoveDirection == QuickSpawner.SpawnableWithDestination.WalkDir.Left ? -1 : 1;
				}
				NPCBrain brain = go.GetComponentInChildren<NPCBrain>();
				if (brain!=null && KillTracker!= null)
				{
					KillTracker.TrackMonster(brain);
				}
				if (spawnEffect != null)
				{
					spawnEffect.Retain().transform.position = spawnPos;
				}
			}
        }
        else if (_currentSpawnIndex == 0 && StageInBattle > 0 && AutoIncrementStage)
        {
            KillTracker.IncrementStage(false);
        }
	}
	
	private void DespawnEntities()
	{
		if (_spawnedObjects != null)
		{
			for (int i = 0; i < _spawnedObjects.Count; ++i)
			{
				var go = _spawnedObjects[i];
				if (go != null)
				{
					Destroy(go);
				}
			}

			_spawnedObjects = null;
		}
	}
}
