/*
 * Cycles a plant attack through random spawn points. The interval timer picks a location and plays
 * its appearance effect. The delay timer then moves and activates the plant's parent and starts
 * the attack. When the plant stops attacking, it is hidden and a new interval is rolled. Timers
 * only advance after Run, and they stop on Pause or boss_dead.
 */
using UnityEngine;

public class NemahPlantController : MonoBehaviour, IPausable 
{
	public float SpawnDelay = 2f;
	public PlantBossSpawnPoint[] PlantAppearanceLocations;
	public NPCNemahPlantBossBrain PlantObject;
	public Vector2 SpawnIntervalRange;
	
	private bool _running;
	private Timer _spawnIntervalTimer;
	private Timer _spawnDelayTimer;
	private int _chosenLocation;
	private bool _attacking;
	
	private void Awake()
	{
		// The interval is rolled here, again in Run, and after every attack.
		_spawnIntervalTimer = new Timer(Random.Range(SpawnIntervalRange.x, SpawnIntervalRange.y), false, true, onBeginSpawn);
		_spawnDelayTimer = new Timer(SpawnDelay, false, false, onSpawn);
		
		GlobalEvents.Listen("boss_dead", this, onBossDead);
	}
	
	public void Run()
	{
		_running = true;
		
		_spawnIntervalTimer.reset(Random.Range(SpawnIntervalRange.x, SpawnIntervalRange.y));
		_spawnIntervalTimer.start();
	}
	
	public void Pause()
	{
		_running = false;
	}
	
	private void FixedUpdate()
	{
		if(_running)
		{
			_spawnIntervalTimer.update();
			_spawnDelayTimer.update();
			
			// The end of an attack is detected by polling the plant every physics step.
			if(_attacking && !PlantObject.Attacking)
			{
				onAttackComplete();
			}
		}
	}
	
	private void onBossDead(EventNotifier.Event e)
	{
		_running = false;
	}
	
	private void onBeginSpawn()
	{
		_spawnDelayTimer.resetAndStart();
		// Random.Range with ints excludes the upper bound, so the index is always valid, and the
		// same location can come up twice in a row.
		_chosenLocation = Random.Range(0, PlantAppearanceLocations.Length);
		PlantAppearanceLocations[_chosenLocation].Play();
	}
	
	private void onSpawn()
	{
		// The parent object, not the plant itself, is moved and shown.
		PlantObject.transform.parent.SetPosition2D(PlantAppearanceLocations[_chosenLocation].PlantSpawnPos.position);
		PlantObject.transform.parent.gameObject.SetActive(true);
		PlantObject.Attack();
		_attacking = true;
	}
	
	private void onAttackComplete()
	{
		_attacking = false;
		PlantObject.transform.parent.gameObject.SetActive(false);
		_spawnIntervalTimer.reset(Random.Range(SpawnIntervalRange.x, SpawnIntervalRange.y));
		_spawnIntervalTimer.start();
	}
}
