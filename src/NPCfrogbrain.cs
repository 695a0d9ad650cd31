/*
 * Drives a frog enemy through four actions registered with the base brain: turning toward the
 * hero, shooting on a random cooldown, jumping and croaking. Its own physics step tunes the shared
 * NPCMoveForward deceleration and speed according to the current animator state. Callbacks such as
 * OnJump, OnAttack and OnLandsound do the launching, bullet spawning and sound. _jumped is set by
 * OnJump and cleared by OnLandsound, and platform carrying is blocked in between. Being hit by the
 * hero, a pip or a throwable sets aware, and after that the frog keeps turning to face the hero.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class NPCfrogbrain : NPCBrain
{
    public Vector2 initial_delay_minmax = new Vector2(0.0f, 1.0f);
	public AudioClip readyattack_sound;
	public AudioClip shoot;
	public AudioClip landing;
	public AudioClip landing2;
	public AudioClip explosion;
	public projectile frog_bullet;
	public Vector2 attack_cooldown_range;
	public DestroyAtAnim explosion_object;
    public AudioClip jump;
    public Vector2 jump_range;
	public bool aware;
	
	AudioSource _audioSource;
	float readyattack;
	int randomsound;
    public bool _jumped = false;

	protected override void Awake ( )
	{
		base.Awake( );
        _audioSource = GetComponent<AudioSource>( );
        // Both the first delay and the first attack cooldown are drawn from inspector ranges, so
        // frogs placed together start out of step. For example, a range of (0, 1) gives a first
        // delay anywhere up to one second.
        ActionDelay = Random.Range( initial_delay_minmax.x, initial_delay_minmax.y );
        readyattack = Random.Range( attack_cooldown_range.x, attack_cooldown_range.y );

        // Each action sets ActionDelay itself when it acts. attackAction leaves it unchanged while
        // its cooldown is still running, and turnTowardHeroAction leaves it unchanged until aware
        // is set.
        AddAction( turnTowardHeroAction, 1, -1 );
        AddAction( attackAction, 1, -1 );
        AddAction( jumpAction, 1, -1 );
        AddAction( ribbitAction, 1, -1 );
    }
    
    protected override void FixedUpdate()
    {
        if ( _npcid.life > 0 )
        {
            // Rolled once per physics step while alive, giving a value from 0 to 11. The sound
            // callbacks play landing for 0 to 6 (7 of 12 cases) and landing2 otherwise.
            randomsound = Random.Range( 0, 12 );
        }
        // These settings run before the base step. In idle, when alive, the 0.45 set after the
        // base step overwrites this 0.55, so only the hurt state keeps 0.55 past the step.
        if ( _anim.GetCurrentAnimatorStateInfo(0).IsName ( "frog_idle_anim" ) ||  _anim.GetCurrentAnimatorStateInfo(0).IsName ( "frog_hurt_anim" ) )
		{
			_moveForward.deceleration = 0.55f;
		}
        // OnJump clears grounded and sets State.jump, so the jump state lasts until the ground
        // check reports contact again.
        if ( _moveForward.grounded && _npcid.state == State.jump )
        {
            _npcid.state = State.normal;
        }
		// Cooldown in seconds. attackAction only fires once this has counted down to zero or
		// below.
		if ( readyattack > 0.0f ) readyattack -= Time.fixedDeltaTime; 
        base.FixedUpdate();

        if ( _npcid.life > 0)
        {
            // extra, additional movement stuff...
            if ( _anim.GetCurrentAnimatorStateInfo(0).IsName ( "frog_land_anim" ) ||  _anim.GetCurrentAnimatorStateInfo(0).IsName ( "frog_idle_anim" ) )
            {
                _moveForward.deceleration = 0.45f;
                // Speed is halved on every physics step spent in the land or idle animation, so it
                // decays fast: 4.3 drops to about 0.13 after five steps.
                _moveForward.speed = _moveForward.speed / 2f;
            }
			if ( _stunTimer > 0.0f )
			{
				// While stunned, speed is held at zero and a force of 1500 times the stun timer is
				// applied along dir. For example, 0.2 left on the timer gives a force of 300 on
				// that step.
				_moveForward.rigi.AddForce( new Vector2( _stunTimer*1500.0f*_moveForward.dir, 0.0f ) );
				_moveForward.speed = 0.0f;
			}
        }
    }
    
    protected override void OnEnemyReset (EventNotifier.Event e)
    {
        base.OnEnemyReset( e );
        // After a reset, deceleration returns to the value the land and idle states use.
        _moveForward.deceleration = 0.45f;
    }
    
	void turnTowardHeroAction ( )
	{
        if ( aware )
        {
            // Equal x positions count as the hero being to the left, which gives -1. The short
            // delay of 0.04 to 0.1 s lets an aware frog re-face often.
            _moveForward.dir = ( transform.position.x < PlayerReference.Transform.position.x? 1 : -1 );
            ActionDelay = Random.Range ( 0.04f, 0.1f );
        }
    }

	void attackAction ( )
	{
		if ( readyattack <= 0.0f )
		{
			_anim.Play("frog_attack_anim");
			// Rerolls the cooldown and holds further actions for 2 to 2.4 s.
			readyattack = Random.Range ( attack_cooldown_range.x, attack_cooldown_range.y );
			ActionDelay = Random.Range ( 2.0f, 2.4f );
		}
    }
    
    void jumpAction ( )
	{
		_anim.Play("frog_jumpstart_anim");
		ActionDelay = Random.Range ( 1.5f, 3.0f );
    }
    
    void ribbitAction ( )
	{
		_anim.Play("frog_ribbit_anim");
		ActionDelay = Random.Range ( 0.2f, 0.4f );
    }
    
	protected override void HandleAttacked ( Collider2D target, HeroAttackInterface heroAttack )
	{
		base.HandleAttacked( target, heroAttack );

		ActionDelay = 0.3f;
        _moveForward.deceleration = 0.55f;
        aware = true;
    }

    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        // Only a grounded frog in its jump-start animation takes the jump_direction of a
        // jumper-tagged monsteraction, and only when that object has affectsstonefrog set. The
        // base reactions still run afterwards in every case.
        if ( target.gameObject.tag == "jumper"
        && target.GetComponent < monsteraction > ( ) != null )
        {
            if ( _anim.GetCurrentAnimatorStateInfo ( 0 ).IsName ( "frog_jumpstart_anim" )
            && target.gameObject.GetComponent < monsteraction > ().affectsstonefrog
            && _moveForward.grounded == true )
            {
                _moveForward.dir = target.GetComponent < monsteraction > ().jump_direction;
            }
        }
        return base.AdditionalTriggerReactions( target );
    }

	public override void OnHitByTrap ( GameObject trapObject )
	{
		base.OnHitByTrap( trapObject );
		
		NPCID trapID = trapObject.GetComponent < NPCID > ();
		
		// A trap with nonzero explosion_power adds an explosion force centred 1.8 units below the
		// trap, with the power scaled by 100 and explosion_radius passed as the radius. For
		// example, power 3 gives 300.
		if ( trapID.explosion_power != 0 )
		{
            Vector3 trapPosition = new Vector3( trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0 );
            AddExplosionForce( _moveForward.rigi, trapID.explosion_power * 100.0f, trapPosition, trapID.explosion_radius );
		}
		// Horizontal velocity is cleared, while vertical velocity, including any from the
		// explosion above, is kept.
		_moveForward.rigi.velocity = new Vector2( 0.0f, _moveForward.rigi.velocity.y );
        _moveForward.dir = ( trapObject.transform.position.x < transform.position.x? -1 : 1 );
        // dir is -1 when the trap is to the left. Speed is -3 times the trap's pushmultiplier, so
        // the default multiplier of 1 gives -3.0.
        _moveForward.speed = 3.0f * -trapID.pushmultiplier;
        _moveForward.deceleration = 0.5f;
	}

    public override void HitByPip ( GameObject target )
	{
		base.HitByPip( target );
		
        // A flipped pip sprite gives -1; otherwise dir is 1.
        _moveForward.dir = target.GetComponentInChildren<SpriteRenderer> ().flipX? -1 : 1;
        aware = true;
	}
	
	public override void HitByThrowable ( thrownitem throwable )
	{
	    base.HitByThrowable( throwable );
	    
        AnimatorStateInfo stateInfo = _anim.GetCurrentAnimatorStateInfo(0);

        // The hurt animation only interrupts idle, attack and ribbit, so jumps are not cut off.
        // The push below applies in every state.
        if ( stateInfo.IsName ( "frog_idle_anim" )
        || stateInfo.IsName ( "frog_attack_anim" )
        || stateInfo.IsName ( "frog_ribbit_anim" )  )
        {
            _anim.Play("frog_hurt_anim");
        }
          
        // Uses a weaker push and a lighter deceleration than the override's defaults of 3.5 and
        // 0.85.
        ApplyStoneMovement( throwable, 1.1f, 0.55f );
        aware = true;
	}
	
	protected override void ApplyStoneMovement(thrownitem stone, float pushMult = 3.5f, float decel = 0.85f) {
      // Mathf.Sign returns 1 for zero, so a stone with no horizontal velocity sets dir to 1. Speed
      // is PushPower times -pushMult; for example, PushPower 2 with 1.1 gives -2.2.
      int num1 = Mathf.RoundToInt(Mathf.Sign(stone.CachedVelocity.x));
      _moveForward.dir = num1;
      _moveForward.speed = (stone.ItemType.PushPower * -(pushMult));
      _moveForward.deceleration = decel;
    }
	
    protected override void ApplyDeath()
	{
		_audioSource.pitch = 0.43f + Random.Range ( 0.0f, 0.34f );
		base.ApplyDeath();
		_anim.Play("frog_die_anim");
    	// Disabling this component stops its FixedUpdate, so the cooldown, stun push and speed
    	// tweaks above all end at death.
    	gameObject.tag = "Untagged";
    	gameObject.layer = 11;
        _moveForward.enabled = false;
        _lookForward.enabled = false;
		this.enabled = false;
	}
    public override void WalkWithPlatform(Vector2 platformSpeed, VelocityMovingPlatform platform)
    {
        // Platform carrying is skipped from OnJump until OnLandsound clears _jumped, so a frog
        // jumping off a moving platform is not dragged along with it.
        if ( !_jumped )
        {
            base.WalkWithPlatform( platformSpeed, platform );
        }
    }
    	
	void OnLookAtHero()
	{
      _moveForward.dir = ( PlayerReference.Transform.position.x < gameObject.transform.position.x? -1 : 1 );
	}
	
    void OnJump()
    {
        // Launches straight up with a random vertical speed from jump_range and zero horizontal
        // velocity, with speed 4.3 and deceleration 1. grounded is forced false so that
        // FixedUpdate keeps State.jump until the ground check reports contact again.
        _jumped = true;
		_audioSource.pitch = 0.25f + Random.Range ( 0.0f, 0.3f );
		_audioSource.PlayOneShot ( jump, 0.9f * AudioSfxController.GetSfxVolume() );
        _moveForward.rigi.velocity = new Vector2 ( 0.0f, Random.Range ( jump_range.x, jump_range.y ) );
        _moveForward.speed = 4.3f;
        _moveForward.deceleration = 1f;
		_npcid.state = State.jump;
        _moveForward.grounded = false;
    }
	void OnReadyAttackSound()
	{
		_audioSource.pitch = 0.73f + Random.Range ( 0.0f, 0.34f );
		_audioSource.PlayOneShot ( readyattack_sound, Random.Range(0.95f, 1.1f) * AudioSfxController.GetSfxVolume() );
	}
	void OnShootSound()
	{
		_audioSource.pitch = 0.43f + Random.Range ( 0.0f, 0.34f );
		_audioSource.PlayOneShot ( shoot, Random.Range( 0.95f, 1.1f ) * AudioSfxController.GetSfxVolume() );
	}
    void OnAttack()
	{
		projectile bullet = Instantiate(frog_bullet, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
		// The bullet spawns at the frog's position. It is nudged up 0.01 when the frog is at unit
		// scale and down 0.11 at any other scale.
		if (transform.localScale == new Vector3(1, 1, 1)) { bullet.transform.position = new Vector2(bullet.transform.position.x, bullet.transform.position.y + 0.01f); } else {bullet.transform.position = new Vector2(bullet.transform.position.x, bullet.transform.position.y - 0.11f);}
        // A dir of 1 fires right at 6 units per second and flips the bullet's x scale. Any other
        // dir fires left with the bullet left unflipped.
        if ( _moveForward.dir == 1 )
        {
	        bullet.GetComponent<Rigidbody2D>().velocity = new Vector2( 6, 0 );
	        bullet.transform.SetScaleX( -1.0f );
        }
        else 
        {
            bullet.GetComponent<Rigidbody2D>().velocity = -new Vector2( 6, 0 );
        }
	}
    void OnExplode()
	{
		// The explosion object comes from a pool at the frog's position, and the main camera is
		// shaken. The pitch below is set on the frog's own AudioSource and is not passed to
		// PlayClipAtPoint.
		explosion_object.PooledRetain( new Vector3(transform.position.x, (transform.position.y), transform.position.z), Quaternion.identity );
    	CameraShakeHelpers.ShakeWithImpact ( Camera.main, 2.0f );
		_audioSource.pitch = Random.Range( 0.65f, 0.75f );
		AudioSfxController.PlayClipAtPoint(explosion, new Vector2( transform.position.x, transform.position.y ), 0.7f, 1.0f );
	}
	void OnLandsound()
	{
        // Clearing _jumped here allows platform carrying again.
        _jumped = false;
		_audioSource.pitch = 0.53f + Random.Range ( 0.0f, 0.34f );
        if (randomsound <= 6)
        {
		_audioSource.PlayOneShot ( landing, Random.Range( 0.95f, 1.1f ) * AudioSfxController.GetSfxVolume() );
        } else
        {
		_audioSource.PlayOneShot ( landing2, Random.Range( 0.95f, 1.1f ) * AudioSfxController.GetSfxVolume() );}
  
	}
	
	void OnCroaksound()
	{
		_audioSource.pitch = 0.31f + Random.Range ( 0.0f, BURN_INTERVAL );
        if (randomsound <= 6)
        {
		_audioSource.PlayOneShot ( landing, Random.Range( 0.95f, 1.1f ) * AudioSfxController.GetSfxVolume() );
        } else
        {
		_audioSource.PlayOneShot ( landing2, Random.Range( 0.95f, 1.1f ) * AudioSfxController.GetSfxVolume() );}
	}
}
