/*
 * Wraps a set of projectile spawners with two flags. _spawning means the current phase wants
 * drops, and _paused means the action sequence has stopped them. Spawners start only when drops
 * are wanted and not paused. Speed changes go through each spawner's SpeedMult.
 */
using UnityEngine;

public class LamaraGlobDropController : MonoBehaviour, IPausable
{
	public float FastSpawnSpeedMult = 4f;
	public ProjectileSpawner[] Spawners;
	private bool _spawning;
	private bool _paused;

	public void StartSpawning(Vector2 intervalRange)
	{
		this._spawning = true;
		for (int i = 0; i < this.Spawners.Length; i++)
		{
			this.Spawners[i].IntervalRange = intervalRange;
			// Always applies the new interval, but skips starting spawners that are paused or
			// already running.
			if (!this._paused && !this.Spawners[i].IsRunning)
			{
				this.Spawners[i].StartSpawning();
			}
		}
	}

	public void PauseSpawning()
	{
		this._paused = true;
		for (int i = 0; i < this.Spawners.Length; i++)
		{
			this.Spawners[i].StopSpawning(false);
		}
	}

	public void ResumeSpawning()
	{
		this._paused = false;
		if (this._spawning)
		{
			for (int i = 0; i < this.Spawners.Length; i++)
			{
				this.Spawners[i].StartSpawning();
			}
		}
	}

	public void SpeedUpSpawning()
	{
		// Speeding up also resumes paused drops. ResumeSpawning still only restarts them if
		// _spawning is set.
		if (this._paused)
		{
			this.ResumeSpawning();
		}
		for (int i = 0; i < this.Spawners.Length; i++)
		{
			this.Spawners[i].SpeedMult = this.FastSpawnSpeedMult;
		}
	}

	public void SlowDownSpawning()
	{
		for (int i = 0; i < this.Spawners.Length; i++)
		{
			this.Spawners[i].SpeedMult = 1f;
		}
	}

	public void Halt()
	{
		this._spawning = false;
		this.PauseSpawning();
	}

	public void WipeSpawns()
	{
		// Leaves _paused unchanged and calls StopSpawning(true), unlike PauseSpawning, which
		// passes false.
		this._spawning = false;
		for (int i = 0; i < this.Spawners.Length; i++)
		{
			this.Spawners[i].StopSpawning(true);
		}
	}
}
