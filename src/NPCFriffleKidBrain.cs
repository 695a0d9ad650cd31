/*
 * A walker that does nothing until StoodUp is called, since CanAct and the action delay countdown
 * are both gated on _stoodUp. Once up, it alternates between walking at a randomized speed and
 * stopping: ChooseAction picks STOP whenever the stop cooldown has completed and MOVE otherwise,
 * and each stop turns it around. A separate timer periodically re-rolls the walking speed. When
 * its path ahead is blocked while it is grounded, it is knocked back upward and away, stunned for
 * BumpStunTime, and made to turn around on its next walk. It cannot be harmed by attacks, Pip,
 * throwables or traps.
 */
using UnityEngine;
using Event = EventNotifier.Event;

public class NPCFriffleKidBrain : NPCBrain
{
	public Vector2 MovementSpeedRange;
	public Vector2 SpeedChangeCooldownRange;
	public Vector2 StopDurationRange;
	public Vector2 StopCooldownRange;
	public Vector2 BumpKnockbackStrength;
	public float StopDecel = 0.8f;
	public float BumpStunTime = 2.0f;
	public float BumpDecel = 0.8f;
	public string BumpAnimName;
	public AudioClip bumpsound;
	public AudioClip stopsound;
	private float _targetSpeed;
	private Timer _stopCooldown;
	private Timer _speedChangeCooldown;
	private bool _needsDirChange;
	private bool _stoodUp = false;
	private float cooldown_changespeed;
	private AudioSource _audioSource;

	const int MOVE  = 1;
	const int STOP  = 2;

	public override bool CanBeAttackedByTarget(GameObject target, float invincibility)
	{
		return false;
	}

	public override bool CanBeHitByPip(GameObject target)
	{
		return false;
	}

	public override bool CanBeHitByThrowable(Collision2D target, float invincibility)
	{
		return false;
	}

	public override bool CanBeHitByTrap(GameObject target, float invincibility)
	{
		return false;
	}

	protected override void Awake()
	{
		base.Awake();

		_audioSource = GetComponent<AudioSource>();

		AddAction(walkAction, 1, MOVE);
		AddAction(stopAction, 1, STOP);

		_stopCooldown = new Timer(Random.Range(StopCooldownRange.x, StopCooldownRange.y), false, true, null);
		// The 1-second first period is replaced on the first changeSpeed call, which also picks
		// the starting speed.
		_speedChangeCooldown = new Timer(1.0f, true, true, changeSpeed);

		changeSpeed();
	}

	protected override void FixedUpdate()
	{
		_stopCooldown.update();
		_speedChangeCooldown.update();

		base.FixedUpdate();

		// A bump is triggered only when grounded; bumpAction clears grounded, so one blockage does
		// not re-bump every frame.
		if (_lookForward.Blocked && _moveForward.grounded)
		{
			bumpAction();
			_actionChoice = 0;
		}
	}

	protected override bool CanAct()
	{
		return _stoodUp && base.CanAct();
	}

	protected override void UpdateActionDelay()
	{
		if (_stoodUp)
		{
			base.UpdateActionDelay();
		}
	}

	protected override void ChooseAction()
	{
		_actionChoice = _stopCooldown.Completed ? STOP : MOVE;
	}

	protected override void OnEnemyReset(Event e)
	{
		// Before standing up the base reset applies; afterwards it only restarts the stop
		// cooldown, clears a pending turn and re-rolls speed.
		if (!_stoodUp)
		{
			base.OnEnemyReset(e);
			return;
		}

		_stopCooldown.reset(Random.Range(StopCooldownRange.x, StopCooldownRange.y));
		_stopCooldown.start();
		_needsDirChange = false;
		changeSpeed();
	}

	void walkAction()
	{
		// A direction of zero becomes MOVE, which is 1, so it starts walking in the positive
		// direction.
		if (_moveForward.dir == 0)
		{
			_moveForward.dir = MOVE;
		}

		// A turn flagged by a bump is applied once here, on the first walk after it.
		if (_needsDirChange)
		{
			_moveForward.dir = -_moveForward.dir;
			_needsDirChange = false;
		}

		_moveForward.speed = _targetSpeed;
		_moveForward.deceleration = 0.999f;

		// Walking re-chooses an action every 0.05 seconds, so a completed stop cooldown is picked
		// up quickly.
		ActionDelay = 0.05f;
	}

	void stopAction()
	{
		_audioSource.pitch = Random.Range(BURN_INTERVAL, 1.2f);      
		_audioSource.PlayOneShot(stopsound, Random.Range(0.2f, 0.42f) * AudioSfxController.GetSfxVolume());

		_moveForward.deceleration = StopDecel;
		ActionDelay = Random.Range(StopDurationRange.x, StopDurationRange.y);
		_stopCooldown.reset(Random.Range(StopCooldownRange.x, StopCooldownRange.y));
		// Reversing the direction now means the next walk heads the other way.
		_moveForward.dir = -_moveForward.dir;
	}

	void bumpAction()
	{
		_audioSource.pitch = Random.Range(1.3f, 1.4f);       
		_audioSource.PlayOneShot(bumpsound, 0.27f * AudioSfxController.GetSfxVolume());

		_moveForward.grounded = false;
		_moveForward.speed = -BumpKnockbackStrength.x;
		// The knockback pushes opposite to the facing direction; facing 1 with strength (3, 4)
		// gives velocity (-3, 4).
		_moveForward.rigi.velocity = new Vector2(-_moveForward.dir * BumpKnockbackStrength.x, BumpKnockbackStrength.y);
		_moveForward.deceleration = BumpDecel;

		transform.SetY(transform.position.y + 0.1f);

		_stopCooldown.reset(Random.Range(StopCooldownRange.x, StopCooldownRange.y));
		_needsDirChange = true;
		ActionDelay = BumpStunTime;

		_anim.Play(BumpAnimName);
	}

	void changeSpeed()
	{
		_speedChangeCooldown.reset(Random.Range(SpeedChangeCooldownRange.x, SpeedChangeCooldownRange.y));

		// The new speed takes effect at the next walk action, which copies it to _moveForward.
		_targetSpeed = Random.Range(MovementSpeedRange.x, MovementSpeedRange.y);
	}

	public void StoodUp()
	{
		_stoodUp = true;
		// Standing up enables acting and faces it in the positive direction.
		_moveForward.dir = MOVE;
	}
}
