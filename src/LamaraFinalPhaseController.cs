/*
 * Fires shots from a random final core on an interval taken from IntervalCurve at the current
 * PipChargeUpController fill, scaled by MaxInterval. EndPhase halts the cores and stops all
 * further shots.
 */
using System;
using UnityEngine;

public class LamaraFinalPhaseController : MonoBehaviour, IPausable
{
	public float MaxInterval = 1f;
	public float ExtraInitalDelay = 3f;
	public LamaraBossCoreBrain[] FinalCores;
	public AnimationCurve IntervalCurve;
	private float _intervalT;
	private float _intervalAmt;
	private bool _dead;
	private const int RANDOM_ATTEMPTS = 5;

	private void Start()
	{
		this._intervalAmt = this.IntervalCurve.Evaluate(0f);
		// Starting below zero adds the extra delay to the first interval. Example:
		// ExtraInitalDelay 3 and a curve value of 1 at 0 give the first shot after 4 s. That first
		// interval is not scaled by MaxInterval.
		this._intervalT = -this.ExtraInitalDelay;
		for (int i = 0; i < this.FinalCores.Length; i++)
		{
			this.FinalCores[i].Activate();
		}
	}

	private void FixedUpdate()
	{
		if (this._dead)
		{
			return;
		}
		this._intervalT += Time.fixedDeltaTime;
		if (this._intervalT >= this._intervalAmt)
		{
			this.doShot();
			this._intervalT = 0f;
			// Example: a curve value of 0.5 at the current fill with MaxInterval 1 gives 0.5 s to
			// the next shot.
			this._intervalAmt = this.IntervalCurve.Evaluate(PipChargeUpController.GetPercentFill()) * this.MaxInterval;
		}
	}

	public void EndPhase()
	{
		GlobalEvents.SendEvent(new flashEvent(), false);
		for (int i = 0; i < this.FinalCores.Length; i++)
		{
			this.FinalCores[i].HaltActions();
			this.FinalCores[i].DestroyProjectiles();
		}
		this._dead = true;
	}

	public void KillCores()
	{
		for (int i = 0; i < this.FinalCores.Length; i++)
		{
			// Only sets life to zero. Any death handling is left to the cores.
			this.FinalCores[i].GetComponent<NPCID>().life = 0;
		}
	}

	/// <summary>
	/// Tries up to RANDOM_ATTEMPTS (5) random picks to find a core that is not attacking. If all
	/// five land on attacking cores, the last pick fires anyway.
	/// </summary>
	private void doShot()
	{
		int num = 0;
		LamaraBossCoreBrain lamaraBossCoreBrain;
		do
		{
			num++;
			lamaraBossCoreBrain = this.FinalCores[UnityEngine.Random.Range(0, this.FinalCores.Length)];
		}
		while (lamaraBossCoreBrain.Attacking() && num < 5);
		lamaraBossCoreBrain.DoRandomFinalPhaseShot();
	}
}
