/*
 * Drives a slug enemy that crawls forward and speeds up while the player is inside a vision box
 * that flips with its facing. A pip hit or a shockwave knocks it onto its back. Awake registers
 * two movement actions with the base brain, and ChooseAction picks between them by testing the
 * player's position against that box. Toppling runs in three steps: topple launches it and starts
 * the topple timer, that timer's callback launches it again and starts the shorter recovery timer,
 * and the recovery callback clears the toppled flag. While the slug is toppled or hurt, CanAct and
 * UpdateActionDelay keep the brain idle, and the timers only advance while it is toppled and not
 * hurt.
 */
using UnityEngine;

public class NPCRockslugBrain : NPCBrain
{
	//
	// public
	//

	public HitboxFrame VisionRange;
    public AudioClip seeherosound;
	public AudioClip bashedsound;
	public AudioClip onbellysound;
	public AudioClip recoversound;

	public float MovementSpeed = 3f;
	public float FastMovementSpeed = 5f;
	public float MovementDecel = 0.9f;
	public float FastMovementDecel = 0.94f;

	public float ToppleLaunchSpeed = 8f;
	public float ToppleDuration = 4f;
	public float ToppleRecoveryDuration = 0.5f;

	//
	// private
	//

	const string HURT_PARAM = "hurt";
	const string TOPPLED_PARAM = "toppled";
	const string ANIM_SPEED_PARAM = "anim_speed";

	private AudioSource _audioSource;
	/// <summary>
	/// Reused for every decision: its size comes from VisionRange in Awake, and ChooseAction moves
	/// only its center.
	/// </summary>
	Rect _visionBounds;

	Rigidbody2D _rigidbody;

	AnimParams.Bool _hurt;
	AnimParams.Bool _toppled;

	Timer _toppleTimer;
	Timer _toppleRecoveryTimer;

	AnimParams.Float _animSpeed;

	/// <summary>
	/// Action ids written to _actionChoice; each must match the id that handler was registered with
	/// in Awake.
	/// </summary>
	const int MOVE_FORWARD = 1;
	const int FAST_MOVE = 2;

	//
	// internal
	//

	protected override void Awake()
	{
		base.Awake();

		_rigidbody = GetComponent<Rigidbody2D>();

		_hurt = new AnimParams.Bool( _anim, HURT_PARAM );
		_toppled = new AnimParams.Bool( _anim, TOPPLED_PARAM );

		_animSpeed = new AnimParams.Float( _anim, ANIM_SPEED_PARAM );

		_visionBounds = new Rect( VisionRange.Offset.x, VisionRange.Offset.y, VisionRange.Size.x, VisionRange.Size.y );

		// Neither timer runs until resetAndStart is called, from topple and onToppleComplete
		// respectively.
		_toppleTimer = new Timer( ToppleDuration, false, false, onToppleComplete );
		_toppleRecoveryTimer = new Timer( ToppleRecoveryDuration, false, false, onToppleRecoveryComplete );

		_audioSource = GetComponent<AudioSource>();

		AddAction( moveForwardAction, 1, MOVE_FORWARD );
		AddAction( moveForwardFastAction, 1, FAST_MOVE );
	}

	protected override void FixedUpdate()
	{
        if (cooldown_seeherosound > 0)
        {
            // Counts down in fixed steps; a new "see hero" sound can only play once this reaches
            // zero or below.
            cooldown_seeherosound -= Time.fixedDeltaTime;
        }

		// A slug that is hurt while toppled stays on its back, with both timers frozen, until
		// ResetStun clears _hurt.
		if( _hurt.Value == false && _toppled.Value == true )
		{
			_toppleTimer.update();
			_toppleRecoveryTimer.update();
		}
		base.FixedUpdate();
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Vector3 VisionPoint = VisionRange.Offset;
		// Without _moveForward the gizmo is drawn at the unflipped offset.
		if( _moveForward != null )
		{
			VisionPoint.x *= _moveForward.dir;
		}
		Gizmos.DrawWireCube( transform.position + VisionPoint, VisionRange.Size );
	}
	
	protected override void OnEnemyReset( EventNotifier.Event e )
	{
		base.OnEnemyReset( e );

		// After a reset the slug is invulnerable again, so only a pip hit or a shockwave, both of
		// which clear the flag, open it to damage.
		Invulnerable = true;

		_hurt.Value = false;
		_toppled.Value = false;

		_toppleTimer.Paused = true;
		_toppleRecoveryTimer.Paused = true;
	}

	protected override void UpdateActionDelay()
	{
		// The delay countdown is frozen rather than reset, so it resumes where it stopped once the
		// slug recovers.
		if( _toppled.Value == false && _hurt.Value == false )
		{
			base.UpdateActionDelay();
		}
	}

	protected override bool CanAct()
	{
		return _toppled.Value == false && _hurt.Value == false;
	}

	protected override void ResetStun()
	{
		base.ResetStun();

		_hurt.Value = false;
	}

    float cooldown_seeherosound = 0;

    protected override void ChooseAction()
	{
		Vector2 VisionPoint = VisionRange.Offset;
		// Mirrors the box for facing: an offset x of 2 while facing left (dir -1) puts the box 2
		// units left of the slug.
		VisionPoint.x *= _moveForward.dir;

		// Sets the center, not the corner, so the box is centred on position plus offset.
		_visionBounds.center = (Vector2)transform.position + VisionPoint;
		if( _visionBounds.Contains( PlayerReference.Transform.position ) )
		{
			_actionChoice = FAST_MOVE;
            if (cooldown_seeherosound <= 0)
            {
                // The integer overload excludes its upper bound, so the cooldown is 2 or 3
                // seconds.
                cooldown_seeherosound = Random.Range(2, 4);
                SeeHeroSound();
            }
		}
		else
		{
			_actionChoice = MOVE_FORWARD;
		}
	}

	void moveForwardAction()
	{
		_animSpeed.Value = 1f;

		_moveForward.speed = MovementSpeed;
		_moveForward.deceleration = MovementDecel;

		// A short delay, so the vision test runs again almost at once and the speed follows the
		// player quickly.
		ActionDelay = 0.1f;
	}

	void moveForwardFastAction()
	{
		// Plays the animation faster to match FastMovementSpeed.
		_animSpeed.Value = 1.75f;

		_moveForward.speed = FastMovementSpeed;
		_moveForward.deceleration = FastMovementDecel;

		ActionDelay = 0.1f;
	}
	
	protected override void OnHurtThresholdBroken( Collider2D target, HeroAttackInterface heroAttack )
	{
		base.OnHurtThresholdBroken( target, heroAttack );

		_hurt.Value = true;
	}

	public override void OnHitByTrap( GameObject trapObject )
	{
		base.OnHitByTrap( trapObject );

		if( Invulnerable == false )
		{
			NPCID npcid = trapObject.GetComponent<NPCID>();
			if( npcid.explosion_power != 0 )
			{
				// The explosion centre sits 1.8 units below the trap, and the force uses the
				// trap's power scaled by 100.
				Vector3 exploCenter = new Vector3( trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0 );
				AddExplosionForce( _moveForward.rigi, npcid.explosion_power * 100f, exploCenter, npcid.explosion_radius );
			}

			_hurt.Value = true;
		}
	}

	public override void HitByPip( GameObject target )
	{
		// Cleared before the base handler runs, so that call sees the slug as vulnerable; it stays
		// so until onToppleComplete sets the flag again.
		Invulnerable = false;
		base.HitByPip( target );

		topple();

        BashedSound();

	}

	public override void HitByThrowable( thrownitem throwable )
	{
		base.HitByThrowable( throwable );

		// Stones affect only a living, non-invulnerable slug, pushing it with speed 3.5 and decay
		// 0.85.
		if( _npcid.life > 0 && Invulnerable == false )
		{
			_hurt.Value = true;

			ApplyStoneMovement( throwable, 3.5f, 0.85f );
		}
	}

	protected override void OnHitByShockwave( int damage )
	{
		Invulnerable = false;

		base.OnHitByShockwave( damage );

		topple();
	}

	void topple()
	{
		_toppled.Value = true;

		_rigidbody.MovePosition( (Vector2)transform.position + new Vector2( 0, 0.1f ) );

		// Keeps the horizontal velocity and replaces the vertical one with ToppleLaunchSpeed,
		// producing an upward hop.
		_rigidbody.velocity = new Vector2( _rigidbody.velocity.x, ToppleLaunchSpeed );
		// Forward movement continues at the current horizontal speed and slows by the 0.85 factor.
		_moveForward.speed = Mathf.Abs( _rigidbody.velocity.x );
		_moveForward.deceleration = 0.85f;

		_toppleTimer.resetAndStart();

		ActionDelay = 0.5f;
	}

	void onToppleComplete()
	{
		// The second hop marks the flip back onto the belly, with the same lift and launch as
		// topple.
		_rigidbody.MovePosition( (Vector2)transform.position + new Vector2( 0, 0.1f ) );

		_rigidbody.velocity = new Vector2( _rigidbody.velocity.x, ToppleLaunchSpeed );
		_moveForward.speed = Mathf.Abs( _rigidbody.velocity.x );
		_moveForward.deceleration = 0.85f;
		_toppleRecoveryTimer.resetAndStart();

		// From here until the next pip hit or shockwave, only hits that clear this flag can reach
		// the slug.
		Invulnerable = true;
	}

	void onToppleRecoveryComplete()
	{
		// Only now does CanAct return true again and the action delay resume.
		_toppled.Value = false;

        RecoverSound();
	}

    public void SeeHeroSound()
    {
        // The integer range gives 0, 1 or 2, so the sound plays on about one call in three.
        int random = UnityEngine.Random.Range(0, 3);
        if (random == 2)
        {
            _audioSource.pitch = UnityEngine.Random.Range(BURN_INTERVAL, 1.15f);
            // The volume is a random 0.5 to 0.65 scaled by the global effects volume.
            _audioSource.PlayOneShot(seeherosound, UnityEngine.Random.Range(0.5f, 0.65f) * AudioSfxController.GetSfxVolume());
        }
    }

    public void BashedSound()
    {
        _audioSource.pitch = UnityEngine.Random.Range(BURN_INTERVAL, 1.2f);
        _audioSource.PlayOneShot(bashedsound, 0.6f * AudioSfxController.GetSfxVolume());
    }

    public void OnBellySound()
    {
        // One chance in four (values 0 to 3) to play.
        int random = UnityEngine.Random.Range(0, 4);
        if (random == 3)
        {
            _audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            _audioSource.PlayOneShot(onbellysound, 0.45f * AudioSfxController.GetSfxVolume());
        }
    }

    public void RecoverSound()
    {
        _audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        _audioSource.PlayOneShot(recoversound, 0.45f * AudioSfxController.GetSfxVolume());
    }

}
