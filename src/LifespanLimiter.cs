/*
 * Counts down a lifetime on a Timer and, on expiry, calls LifespanOverCallback and either releases
 * the object to its pool or pauses the timer and plays a death animation. The timer ticks in
 * FixedUpdate unless Unfixed moves it to Update. Returning to the pool restores lifespan, pause
 * state and optionally scale, and fires the callback if the object was released before dying.
 */
using UnityEngine;

public class LifespanLimiter : MonoBehaviour, IPausable {
	public delegate void LifespanOverDelegate(LifespanLimiter lifespan);

	public float Lifespan = 1;
	public bool ResetScaleOnDeath = true;
	public bool DestroyDirectly = true;
	public bool Unfixed;
	public string DeathAnim;
	public Animator Animator;
	public LifespanOverDelegate LifespanOverCallback;

	public float TimeRemaining { get { return _lifeTimer.TimeRemaining; } }

	private Timer _lifeTimer;
	private float _defaultLifespan;
	private bool _done;

	private void Awake()
	{
		_lifeTimer = new Timer(Lifespan, true, true, onDeath);
		_defaultLifespan = Lifespan;
	}

	private void FixedUpdate()
	{
		if (!Unfixed)
		{
			_lifeTimer.update();	
		}
	}

	public void SetLifespan(float lifespan)
	{
		Lifespan = lifespan;
		_lifeTimer.reset(lifespan);
	}

	private void Update()
	{
		if (Unfixed)
		{
			_lifeTimer.updateUnfixed();	
		}
	}

	private void onDeath()
	{
		if (LifespanOverCallback != null)
		{
			LifespanOverCallback(this);
		}
		Die();
	}

	public void Die()
	{
		_done = true;

		if (DestroyDirectly)
		{
			this.PooledRelease();
		}
		else
		{
			_lifeTimer.Paused = true;
			// Needs Animator assigned whenever DestroyDirectly is off.
			Animator.Play(DeathAnim);
		}
	}

	private void OnReturnToPool()
	{
		// _done stops the callback firing a second time after Die already ran.
		if (!_done && LifespanOverCallback != null && gameObject.activeInHierarchy)
		{
			LifespanOverCallback(this);
		}

		_done = false;

		_lifeTimer.Paused = false;
		// Restores the value captured in Awake, so SetLifespan lasts only one pool cycle.
		SetLifespan(_defaultLifespan);
		if (ResetScaleOnDeath)
		{
			transform.SetScaleXY(1.0f);
		}
	}
}
