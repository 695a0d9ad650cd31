using UnityEngine;

public class NPCNemahBossSkeletonBrain : NPCBrain
{
    /** Speed at which the skeleton normally moves. */
    public float MovementSpeed = 5f;

    /** Speed at which the skeleton moves while under Nightmare effect. */
    public float SlowMovementSpeed = 3f;

    /** Mvement acceleration. */
    public float MovementAccel = 5f;

    /** Movement acceleration while under Nightmare effect. */
    public float SlowMovementAccel = 3f;

    /** Amount of time between each light damage application. */
    public float LightDamageCooldown = 1.5f;

    /** Amount of light damage to deal, at default rate of hurt for this boss level. */
    public int BaseLightDamage = 100;

    /** Multiplier for the amount of light damage to deal based on last player's rate of hurt. */
    public int LightDamageScale = 5;

    /** Amount of time under Nightmare effect required to receive aura hurt contribution. */
    public float LightRecoveryTime = 0.5f;

    /** Hurt contribution amount to add to the player's rate of hurt when first exposed to Nightmare effect. */
    public int AuraHurtContribution = 5;

    /** Time required before the skeleton can try to change directions again. */
    public float ChangeDirCooldown = 0.25f;

    public Rigidbody2D BoneProjectile;
    public IntegerVector NumToThrowRange;
    public Transform ThrowPosition;
    /** Velocities that the skeleton may throw bones at. */
    public Vector2[] ThrowVelocities;

    /** Amount of time the skeleton must move around before it can consider throwing. */
    public Vector2 ThrowCooldownRange;

    /** Amount of time the skeleton must move around before it can consider whirlwinding. */
    public Vector2 WhirlwindCooldownRange;

    /** Amount of time at the start of this boss fight before the skeleton becomes capable of throwing. */
    public Vector2 StartThrowCooldownRange;

    /** Amount of time at the start of this boss fight before the skeleton becomes capable of whirlwinding. */
    public Vector2 StartWhirlwindCooldownRange;

    /** Votal force the skeleton receives whenever it jumps. */
    public float JumpStrength = 8f;

    /** Amount of time the whirlwind attack should last. */
    public float WhirlwindDuration = 3.5f;

    /** Max speed of the whirlwind attack. */
    public float WhirlwindMaxSpeed = 6f;

    /** Whirlwind speed must be at least this value before the skeleton can damage the player. */
    public float MinWhirlwindSpeedForDamage = 2.5f;

    /** How fast the whirlwind attack picks up speed. */
    public float WhirlwindAcceleration = 5f;

    /** Speed at which the whirlwind homes in on the player. */
    public float WhirlwindHomingSpeed = 90f;

    /** Gravity to use while whirlwinding after the initial liftoff. */
    public float WhirlwindGravity;

    /** Max speed to reach throwing bones at once we hit the end of the super fast shooting animation sequence. */
    public float BoneThrowMaxSpeed = 3f;

    public AudioClip throwsound;
    public AudioClip whirlwindsound;
    public AudioClip jumpsound;

    public SimpleParticleEmitter BonesParticleEmiiter;

    /** Amount of time the skeleton remains standing as a pile of bones after having died. */
    public float TimeToDie = 1f;

    /** Effect that shows the player is hitting us with lots of light damage. */
    public AuraDebuffEffect AuraDebuffFx;

    public Animator LegsAnimator;
    public Animator BodyAnimator;

    public GameObject WhirlwindDamager;
    public Collider2D PhysicalCollider;
    public Collider2D TriggerCollider;

    public string ThrowAnimName = "nemah_skel_throw_anim";
    public string WhirlwindAnimName = "nemah_skel_prepwhirlwind_anim";
    public string JumpAnimName = "nemah_skel_prep_jump_anim";

    public bool AlwaysFacePlayer;

    public PlatformLevelsAccessor PlatformLevels;

    private const string ANIM_SPEED_PARAM = "anim_speed";
    private const string HURT_PARAM = "hurt";
    private const string ATTACKING_PARAM = "attacking";

    private float whirlwind_sound_cooldown = 0.2f;

    private const float MIN_Y_DIFF_GROUNDED = 1f;
    private const float MIN_Y_DIFF_IN_AIR = 4f;
    private const float MAX_Y = 1f;
    private const float BONE_PILE_Y = -3.72f;
    private const float FIRST_PLAT_Y = -0.465f;
    private const float FIRST_PLAT_X = 4.5f;
    private const float BUFFER = 0.2f;

    private float _targetMovementSpeed;
    private float _movementSpeed;
    private float _movementAccel;
    private int _targetDir;
    private const float WHIRLWIND_BASE_ANIM_SPEED = 0.25f;

    private const int MOVE = 1;
    private const int JUMP = 2;
    private const int FALL = 3;
    private const int THROW = 4;
    private const int WHIRLWIND = 5;

    private Rigidbody2D _rigidbody;
    private Timer _lightDamageCooldown;
    private Timer _lightRecoveryTimer;
    private Timer _changeDirCooldown;
    private Timer _throwCooldown;
    private Timer _whirlwindTimer;
    private Timer _whirlwindCooldown;
    private Timer _deathTimer;
    private bool _onJumper;
    private int _numToThrow;
    private int _throwCount;
    private int _prevThrowIndex = -1;
    private bool _attacking;
    private bool _whirlwinding;
    private float _whirlwindSpeed;
    private float _defaultGravity;
    private Vector2 _whirlwindDirection;
    private bool _preparingJump;
    private AudioSource _audioSource;
    private bool _eaten;
    private PlatformAggregator.ToggleCollisionEvent _toggleCollisionEvent;
    private int _ourPlatformLevel;
    private int _playerPlatformLevel;
    private bool _wasGrounded;
    private bool _playerWasGrounded;

    public void SetEaten(){
        _eaten = true;
    }

    protected override void Awake()
    {
        base.Awake();

        _targetMovementSpeed = MovementSpeed;
        _movementAccel = MovementAccel;

        _rigidbody = GetComponent<Rigidbody2D>();

        _defaultGravity = _rigidbody.gravityScale;

        _lightDamageCooldown = new Timer(LightDamageCooldown);
        // Begins completed so the first light hit and the first direction change are not delayed.
        _lightDamageCooldown.complete();
        _lightRecoveryTimer = new Timer(LightRecoveryTime, false, false, onLightRecovery);
        _changeDirCooldown = new Timer(ChangeDirCooldown);
        _changeDirCooldown.complete();
        // The first cooldowns use the start-of-fight ranges. Later ones are reset from
        // ThrowCooldownRange and WhirlwindCooldownRange when each attack ends.
        _throwCooldown = new Timer(Random.Range(StartThrowCooldownRange.x, StartThrowCooldownRange.y));
        _whirlwindCooldown = new Timer(Random.Range(StartWhirlwindCooldownRange.x, StartWhirlwindCooldownRange.y));
        _whirlwindTimer = new Timer(WhirlwindDuration, false, false, onWhirlwindComplete);
        _deathTimer = new Timer(TimeToDie, false, false, onFinalDeath);

        // Each action is registered with MOVE as its first argument and its own constant as its
        // second. ChooseAction writes one of these constants into _actionChoice.
        AddAction(moveAction, MOVE, MOVE);
        AddAction(jumpAction, MOVE, JUMP);
        AddAction(fallAction, MOVE, FALL);
        AddAction(throwAction, MOVE, THROW);
        AddAction(whirlwindAction, MOVE, WHIRLWIND);

        _audioSource = GetComponent<AudioSource>();
    }

    protected override void Start()
    {
        GlobalEvents.SendEvent(new NemahBossFlowHandler.SkeletonSpawnedEvent(gameObject), true);

        base.Start();
        
        LegsAnimator.GetComponent<SpriteRenderer>().sortingOrder = _spriteRenderer.sortingOrder - 1;
        BodyAnimator.GetComponent<SpriteRenderer>().sortingOrder = _spriteRenderer.sortingOrder + 1;
    }

    protected override void FixedUpdate()
    {
        // Once dying, only the death timer runs. All AI, timers and physics handling stop until
        // the object is destroyed.
        if(_deathTimer.IsRunning){
            _deathTimer.update();

            return;
        }

        // Turn off this skeleton's Nightmare shader effect once the cooldown for that has finished.
        if(!_lightRecoveryTimer.IsRunning){
            AuraDebuffFx.DeactivateEffect();
        }

        _lightDamageCooldown.update();
        _lightRecoveryTimer.update();
        _changeDirCooldown.update();
        _whirlwindTimer.update();

        // Attack cooldowns are frozen while an attack is playing, so the time spent moving between
        // attacks is what counts.
        if(!_attacking){
            _throwCooldown.update();
            _whirlwindCooldown.update();
        }

        if (whirlwind_sound_cooldown > 0){
            whirlwind_sound_cooldown -= Time.fixedDeltaTime;
        }

        // Must run before base.FixedUpdate, since ChooseAction reads the platform levels through
        // shouldBePlatforming and shouldBeDropping.
        updatePlatformLevels();

        base.FixedUpdate();

        if(_whirlwinding){
            if (whirlwind_sound_cooldown <= 0){
                _audioSource.pitch = Random.Range(.5f, BURN_INTERVAL);
                _audioSource.PlayOneShot(whirlwindsound,.79f*AudioSfxController.GetSfxVolume());
                whirlwind_sound_cooldown = .2f;
            }

            _whirlwindSpeed = Mathf.Min(_whirlwindSpeed + WhirlwindAcceleration * Time.fixedDeltaTime, WhirlwindMaxSpeed);

            // The damager only counts once the spin is fast enough. At an acceleration of 5 from
            // the start speed of 0.1, that takes about 0.48 seconds to pass 2.5.
            WhirlwindDamager.SetActive(_whirlwindSpeed > MinWhirlwindSpeedForDamage);

            Vector2 dirToPlayer = (Vector2)PlayerReference.Transform.position - (Vector2)transform.position;

            dirToPlayer.Normalize();

            // Adds a homing pull toward the player onto the current heading, then renormalizes. A
            // larger WhirlwindHomingSpeed turns faster. At 90 and a 0.02 step, the pull is 1.8
            // times the unit heading, so the heading turns sharply within a few steps.
            _whirlwindDirection = (_whirlwindDirection + dirToPlayer * WhirlwindHomingSpeed * Time.fixedDeltaTime).normalized;

            updateWhirlwind();
        }
        else{
            WhirlwindDamager.SetActive(false);

            if(!_attacking){
                // Leg animation follows the actual ground speed, clamped so it never fully stops
                // at 0.
                setAnimSpeed(Mathf.Clamp(_moveForward.FinalSpeed / MovementSpeed, .01f, 1f));
            }
        }

        // Cleared after the brain has acted. The trigger callback sets it again each physics step
        // while the skeleton overlaps a jumper.
        _onJumper = false;
    }

    protected override bool CanAct()
    {
        // Actions are chosen only on the ground. This keeps jumps and drops from being
        // re-triggered mid-air.
        return base.CanAct() && _moveForward.grounded;
    }

    protected override void UpdateActionDelay()
    {
        // Holds the action delay while an attack or jump windup plays, so no new action is chosen
        // until the animation events clear these flags.
        if(!_attacking && !_preparingJump){
            base.UpdateActionDelay();
        }
    }

    protected override void ChooseAction()
    {
        // Priority order: throw, then whirlwind, then jump, then drop, then move. An attack that
        // is ready always wins over platforming.
        if(_throwCooldown.Completed){
            _actionChoice = THROW;

            return;
        }
        else if(_whirlwindCooldown.Completed){
            _actionChoice = WHIRLWIND;

            return;
        }
        else if(_onJumper && shouldBePlatforming()){
            _actionChoice = JUMP;

            return;
        }
        else if(shouldBeDropping()){
            _actionChoice = FALL;

            return;
        }

        _actionChoice = MOVE;
    }

    protected override void ApplyDeath()
    {
        GlobalEvents.SendEvent(new NemahBossFlowHandler.SkeletonDefeatedEvent(gameObject, _eaten), true);

        BonesParticleEmiiter.enabled = true;
        _spriteRenderer.enabled = false;

        _deathTimer.start();

        base.ApplyDeath();
    }

    protected override void OnEnemyReset(EventNotifier.Event e)
    {
        base.OnEnemyReset(e);

        // Paused rather than reset, so a pending death or whirlwind end does not fire after a
        // reset.
        _deathTimer.Paused = true;
        _spriteRenderer.enabled = true;
        BonesParticleEmiiter.enabled = false;

        _onJumper = false;

        WhirlwindDamager.SetActive(false);
        if(_whirlwinding){
            togglePlatformCollision(false);
        }
        _rigidbody.gravityScale = _defaultGravity;
        _whirlwinding = false;
        _throwCooldown.resetAndStart();
        _whirlwindCooldown.resetAndStart();
        _whirlwindTimer.Paused = true;

        _changeDirCooldown.complete();

        _lightRecoveryTimer.Paused = true;
        _lightDamageCooldown.complete();
        _targetMovementSpeed = MovementSpeed;
        _movementAccel = MovementAccel;
        _movementSpeed = 0f;

        _eaten = false;

        _preparingJump = false;
        _attacking = false;

        _prevThrowIndex = -1;

        _wasGrounded = false;
        _playerWasGrounded = false;
    }

    public void moveAction(){
        if(_changeDirCooldown.Completed){
            int dir = shouldBePlatforming() ? facePlatform() : faceTowardPlayer();

            // The cooldown only starts on an actual change, which keeps the skeleton from
            // flickering when the player is near the switching threshold.
            if(dir != _targetDir){
                _targetDir = dir;
                _changeDirCooldown.resetAndStart();
            }
        }

        if(_targetDir == 0){
            _targetDir = _moveForward.dir;
        }

        faceDir(_moveForward.dir);

        // Turning is done by braking to near zero in the current direction and only then flipping.
        // The skeleton decelerates before it reverses.
        if(_moveForward.dir == _targetDir){
            _movementSpeed = MathExtensions.Approach(_movementSpeed, _targetMovementSpeed, _movementAccel * Time.fixedDeltaTime);
        }
        else{
            _movementSpeed = MathExtensions.Approach(_movementSpeed, 0, _movementAccel * Time.fixedDeltaTime);

            // Flips below 0.23 rather than exactly 0, because Approach toward 0 with a small step
            // could take several frames to reach 0.
            if(Mathf.Abs(_movementSpeed) < .23f){
                _moveForward.dir = _targetDir;
            }
        }

        _moveForward.speed = _movementSpeed;
        _moveForward.deceleration = 0.99f;
        ActionDelay = 0f;
    }

    public void jumpAction(){
        _audioSource.pitch = Random.Range(1f, 1.2f);
        _audioSource.PlayOneShot(jumpsound,.7f*AudioSfxController.GetSfxVolume());

        _moveForward.speed = 0f;
        _moveForward.deceleration = .94f;
        _movementSpeed = 0f;
        // Zero makes moveAction adopt the current direction on its next run, unless the direction
        // cooldown picks a new one.
        _targetDir = 0;
        _preparingJump = true;
        _npcid.state = State.jump;
        _anim.Play(JumpAnimName);
        // The actual jump impulse comes from the OnJump animation event. _preparingJump holds
        // action selection until then.
        ActionDelay = .1f;
    }

    public void fallAction(){
        _moveForward.deceleration = .95f;
        _movementSpeed = 0f;
        _targetDir = 0;

        // Moving half a unit down and forcing a small downward velocity places the skeleton below
        // the platform surface so it falls through.
        drop();

        _rigidbody.velocity = new Vector2(_rigidbody.velocity.x, -.1f);
        ActionDelay = .1f;
    }

    public void throwAction(){
        faceDir(faceTowardPlayer());

        _moveForward.deceleration = .92f;
        _movementSpeed = 0f;
        _targetDir = 0;

        // The upper bound is exclusive for integers, hence +1, so NumToThrowRange.Y itself can be
        // chosen.
        _numToThrow = Random.Range(NumToThrowRange.X, NumToThrowRange.Y + 1);
        _throwCount = 0;
        _prevThrowIndex = -1;

        _attacking = true;
        _anim.SetBool(ATTACKING_PARAM, true);
        _anim.Play(ThrowAnimName);

        ActionDelay = BURN_INTERVAL;
        setAnimSpeed(1f);
    }

    public void whirlwindAction(){
        _attacking = true;
        _movementSpeed = 0f;
        _targetDir = 0;

        _anim.SetBool(ATTACKING_PARAM, true);
        _moveForward.deceleration = .92f;
        _anim.Play(WhirlwindAnimName);
        _whirlwindTimer.resetAndStart();

        ActionDelay = .6f;
    }

    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        // Automatically jump if there is a platform above this one.
        if(target.tag == "jumper"){
            _onJumper = true;
        }
        else{
            NPCID npcID = target.GetComponent<NPCID>();

            if(npcID != null && npcID.DamageAffinity == NPCID.Affinity.Light){
                // The skeleton will move slowly for a time after being hit by light before snapping out of it.
                // If the player continues to hit the skeleton with light,
                // the skeleton will not recover until this condition is broken.
                AuraDebuffFx.ActivateEffect();

                _lightRecoveryTimer.resetAndStart();

                _targetMovementSpeed = SlowMovementSpeed;
                _movementAccel = SlowMovementAccel;
            }
        }

        return base.AdditionalTriggerReactions(target);
    }

    protected override void ResetStun()
    {
        base.ResetStun();
       
        _anim.SetBool(HURT_PARAM, false);
    }

    public override bool CanBeAttackedByTarget(GameObject target, float invincibility)
    {
        // Passes the field _invincibility rather than the parameter, and ignores the caller's
        // value.
        return !_whirlwinding && base.CanBeAttackedByTarget(target, _invincibility);
    }

    public override bool CanBeHitByTrap(GameObject target, float invincibility)
    {
        return !_whirlwinding && base.CanBeHitByTrap(target, _invincibility);
    }

    protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack){
        base.OnHurtThresholdBroken(target, heroAttack);
        _anim.SetBool(HURT_PARAM, true);
        // Any interrupting hit cancels an attack, jump windup or whirlwind and restores gravity
        // and platform collision.
        resetState();
    }

    public override void OnHitByTrap(GameObject trapObject)
    {
        base.OnHitByTrap(trapObject);

        if(!Invulnerable){
            _anim.SetBool(HURT_PARAM, true);
            resetState();
        }
    }

    public override void HitByPip(GameObject target){
        base.HitByPip(target);

        _anim.SetBool(HURT_PARAM, true);
        _moveForward.deceleration = .92f;
        resetState();
    }

    public override void HitByThrowable(thrownitem throwable)
    {
        base.HitByThrowable(throwable);
    }
    
    // Called via Animation Event.
    private void OnThrow(){
        _audioSource.pitch = UnityEngine.Random.Range(.55f, .85f);
        _audioSource.PlayOneShot(throwsound,1.4f* AudioSfxController.GetSfxVolume());

        Vector2 start = ThrowPosition.localPosition;

        // ThrowPosition is authored for facing right. Its X offset is mirrored by facing, and a
        // zero dir counts as right.
        start.x *= _moveForward.dir != 0 ? _moveForward.dir : 1;

        start += (Vector2)transform.position;

        Rigidbody2D bone = BoneProjectile.gameObject.PooledRetain().GetComponent<Rigidbody2D>();
        bone.transform.SetPosition2D(start);
        // Ramps animation speed from 1 toward BoneThrowMaxSpeed across the volley. With
        // BoneThrowMaxSpeed 3 and _numToThrow 4, the throws run at 1.5, 2, 2.5 and then 3. If
        // _numToThrow were 0 this divides by zero, so NumToThrowRange.X should be at least 1.
        setAnimSpeed(1f + ((BoneThrowMaxSpeed - 1f) / _numToThrow * (_throwCount + 1)));

        int index = 0;

        if(_prevThrowIndex >= 0){
            // Picks among the Length - 1 velocities other than the previous one, so the same
            // velocity is never used twice in a row. The loop below skips _prevThrowIndex while
            // counting up to baseIndex. With a single velocity, index stays 0.
            int baseIndex = UnityEngine.Random.Range(0, ThrowVelocities.Length - 1);
            int accumulatingIndex = 0;

            for(int i = 0; i < ThrowVelocities.Length; i++){
                if(i != _prevThrowIndex){
                    if(accumulatingIndex == baseIndex){
                        index = i;

                        break;
                    }
                    else{
                        accumulatingIndex++;
                    }
                }
            }
        }
        else{
            index = UnityEngine.Random.Range(0, ThrowVelocities.Length);
        }

        _prevThrowIndex = index;

        Vector2 vel = ThrowVelocities[index];

        // A dir of 0 would zero the horizontal throw speed. ThrowVelocities are authored for
        // facing right.
        vel.x *= _moveForward.dir;

        bone.velocity = vel;
    }

    // Called via Animation Event.
    private void OnThrowEnd(){
        _throwCount++;

        if(_throwCount >= _numToThrow){
            _attacking = false;
            _anim.SetBool(ATTACKING_PARAM, false);
            _throwCooldown.reset(Random.Range(ThrowCooldownRange.x, ThrowCooldownRange.y));
            _throwCooldown.start();
        }
    }

    private void OnWhirlwind(){
        _whirlwindSpeed = .1f;
        _whirlwinding = true;
        // Initial heading points straight at the player. Homing then bends it each physics step.
        _whirlwindDirection = ((Vector2)PlayerReference.Transform.position - (Vector2)transform.position).normalized;
        updateWhirlwind();
        _rigidbody.gravityScale = WhirlwindGravity;
        // Platform collision is toggled with true at the start of the whirlwind and with false
        // when it ends or is interrupted.
        togglePlatformCollision(true);
    }

    private void OnJump(){
        _preparingJump = false;
        _npcid.state = State.jump;
        // A small lift so the ground check does not immediately hold the skeleton down before the
        // velocity applies.
        transform.SetY(transform.position.y + .1f);

        _rigidbody.velocity = new Vector2(0, JumpStrength);
    }

    private void OnLand(){
        _npcid.state = State.normal;
    }

    private void onWhirlwindComplete(){
        _whirlwinding = false;
        _attacking = false;
        _rigidbody.gravityScale = _defaultGravity;
        _anim.SetBool(ATTACKING_PARAM, false);
        // Vertical velocity is zeroed so the skeleton does not keep flying upward when gravity
        // returns.
        _rigidbody.velocity = new Vector2(_rigidbody.velocity.x, 0f);

        _moveForward.deceleration = .93f;
        _whirlwindCooldown.reset(Random.Range(WhirlwindCooldownRange.x, WhirlwindCooldownRange.y));
        _whirlwindCooldown.start();
        togglePlatformCollision(false);
    }

    private void onLightRecovery(){
        _targetMovementSpeed = MovementSpeed;
        _movementAccel = MovementAccel;
    }

    // State reset to called when interrupted mid-attack.
    private void resetState(){
        _preparingJump = false;
        _whirlwinding = false;
        _attacking = false;
        _rigidbody.gravityScale = _defaultGravity;
        _anim.SetBool(ATTACKING_PARAM, false);
        // The timer is paused instead of completed, so onWhirlwindComplete does not run and the
        // whirlwind cooldown is not restarted here.
        _whirlwindTimer.Paused = true;
        togglePlatformCollision(false);
    }

    private void updateWhirlwind(){
        _rigidbody.velocity = _whirlwindDirection * _whirlwindSpeed;

        // Mathf.Sign returns 1 for 0, so a purely vertical whirlwind faces right.
        faceDir(Mathf.RoundToInt(Mathf.Sign(_rigidbody.velocity.x)));

        _moveForward.speed = Mathf.Abs(_rigidbody.velocity.x);

        // Animation base speed is 1f.
        setAnimSpeed(WHIRLWIND_BASE_ANIM_SPEED + Mathf.Clamp(_whirlwindSpeed / WhirlwindMaxSpeed, 0f, 1f) * .75f);
    }

    /** Suggests whether the skeleton should try to climb up to the player's Y position. */
    private bool shouldBePlatforming(){
        if(PlatformLevels != null){
            return _playerPlatformLevel > _ourPlatformLevel;
        }
        else{
            float yDiff = PlayerReference.Transform.position.y - transform.position.y;
            bool playerIsGrounded = PlayerReference.PlayerScript.grounded;

            // If an object is pretty high up off the ground then we need to be a little higher up than it to
            // justify climbing to its level.

            // "transform.position.y < MAX_Y" also restricts the skeleton from continuously trying to climb up to the player's level
            // after jumping too high. MAX_Y is the ceiling of the highest platform in the scene.
            return transform.position.y < MAX_Y && (yDiff > MIN_Y_DIFF_IN_AIR || (playerIsGrounded && yDiff > MIN_Y_DIFF_GROUNDED));
        }
    }

    /** Suggests whether the skeleton should try to drop down to the player's Y position. */
    private bool shouldBeDropping(){
        bool playerIsLowerThanUs = false;

        if(PlatformLevels != null){
            playerIsLowerThanUs = _playerPlatformLevel < _ourPlatformLevel;
        }
        else{
            // Below by more than 1.25 units counts as lower.
            playerIsLowerThanUs = (PlayerReference.Transform.position.y - transform.position.y) < -(MIN_Y_DIFF_GROUNDED + .25f);
        }

        if(playerIsLowerThanUs){
            // Only drop down from a platform we're directly above if the player is close on the X axis to that platform
            // so that it feels more natural.
            if(Mathf.Abs(PlayerReference.Transform.position.x - transform.position.x) < (MIN_Y_DIFF_GROUNDED + .25f)){
                // Only drop down if there's a platform directly beneath us, so we don't drop off the ledge when stalking
                // around at the edge of a platform. Also checks how it looks slightly in either direction
                // so that we can stand a little off to the edges of platforms without falling off.
                Vector2 pos = transform.position;
                LayerMask groundMask = GameLayers.GetLayerMask(8);

                // Probes straight down, then 0.2 right, then 0.2 left of the start position. The
                // drop happens only when all three find no ground within range, so standing partly
                // over an edge does not trigger it.
                if(Physics2D.Raycast(pos, Vector2.down, BURN_INTERVAL, groundMask).collider != null){
                    return false;
                }

                pos.x += BUFFER;

                if(Physics2D.Raycast(pos, Vector2.down, BURN_INTERVAL, groundMask).collider != null){
                    return false;
                }

                pos.x -= .4f;

                return Physics2D.Raycast(pos, Vector2.down, BURN_INTERVAL, groundMask).collider == null;
            }
        }

        return false;
    }

    private void drop(){
        transform.SetY(transform.position.y - .5f);
    }

    private void setAnimSpeed(float speed){
        _anim.SetFloat(ANIM_SPEED_PARAM, speed);

        if(LegsAnimator.isActiveAndEnabled){
            LegsAnimator.SetFloat(ANIM_SPEED_PARAM, speed);
        }

        if(BodyAnimator.isActiveAndEnabled){
            BodyAnimator.SetFloat(ANIM_SPEED_PARAM, speed);
        }
    }

    /** 1 indicates we should be moving right, -1 indicates we should be moving left. */
    private int faceTowardPlayer(){
        float xDiff = PlayerReference.Transform.position.x - transform.position.x;

        // Don't change direction if we're close enough to be right in the middle of the player.
        if(Mathf.Abs(xDiff) > BUFFER){
            return Mathf.RoundToInt(Mathf.Sign(xDiff));
        }

        // Keeps the current target direction inside the dead zone, which can be 0 when nothing is
        // set yet.
        return _targetDir;
    }

    /** 1 indicates we should be moving right, -1 indicates we should be moving left. */
    private int facePlatform(){
        if(AlwaysFacePlayer){
            return faceTowardPlayer();
        }
        else if(PlatformLevels != null){
            float _xPos = transform.position.x;

            // Heads toward the nearest X from which a jump up from the current level is possible.
            // If that X is exactly ours, Sign gives 1.
            return Mathf.RoundToInt(Mathf.Sign(PlatformLevels.GetClosestXPosForJumpUpward(_xPos, _ourPlatformLevel) - _xPos));
        }
        else{
            // Check if we're at the bone pile and move away from the edge, instead of toward the player.
            if(Mathf.Abs(BONE_PILE_Y - transform.position.y) < BUFFER){
                return faceOutside();
            }
            else{
                return faceCenter();
            }
        }
    }

    /** 1 indicates we should be moving right, -1 indicates we should be moving left. */
    private int faceOutside(){
        // If the player is on the first platform, face them, otherwise move away from the edge.
        if(Mathf.Abs(PlayerReference.Transform.position.x) > FIRST_PLAT_X || Mathf.Abs(PlayerReference.Transform.position.y - FIRST_PLAT_Y) < BUFFER){
            return Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x)); // face player
        }

        return Mathf.RoundToInt(Mathf.Sign(transform.position.x));
    }

    /** 1 indicates we should be moving right, -1 indicates we should be moving left. */
    private int faceCenter(){
        // Faces toward X = 0. At exactly 0 it faces left, since Sign(-0) is 1 for positive zero
        // but the negation keeps that sign.
        return Mathf.RoundToInt(Mathf.Sign(-transform.position.x));
    }

    private void faceDir(int dir){
        _moveForward.dir = dir;
        _spriteRenderer.flipX = _moveForward.dir == -1;
    }

    private void onFinalDeath(){
        Destroy(gameObject);
    }

    private void togglePlatformCollision(bool enable){
        if(_toggleCollisionEvent == null){
            // One event instance is created and then reused, changing only its flag for later
            // toggles.
            _toggleCollisionEvent = new PlatformAggregator.ToggleCollisionEvent(PhysicalCollider, TriggerCollider, enable);
        }
        else{
            _toggleCollisionEvent.EnableCollision = enable;
        }

        GlobalEvents.SendEvent(_toggleCollisionEvent, false);
    }

    private void updatePlatformLevels(){
        if(PlatformLevels != null){
            if(_moveForward.grounded){
                // Levels are sampled only at the moment of landing, so a jump in progress keeps
                // the last grounded level for both actors.
                if(!_wasGrounded){
                    _wasGrounded = true;

                    _ourPlatformLevel = PlatformLevels.GetPlatformLevelForActor(transform.position.y);
                }
            }
            else{
                _wasGrounded = false;
            }

            if(PlayerReference.PlayerScript.grounded){
                if(!_playerWasGrounded){
                    _playerWasGrounded = true;

                    _playerPlatformLevel = PlatformLevels.GetPlatformLevelForActor(PlayerReference.Transform.position.y);
                }
            }
            else{
                _playerWasGrounded = false;
            }
        }
    }
}
