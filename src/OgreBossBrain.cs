/*
 * Runs an ogre boss enemy on top of the NPCBrain base. Awake registers one delegate per action
 * found in each configured action state. ChooseAction then turns the distance to the player or to
 * a lava switch, plus the platform level, into an action id by rotating through that state's
 * pools. Each action starts an animation and sets ActionDelay. Public and On-prefixed entry points
 * that nothing in this class calls (spear extension, throws, spin hitboxes, sounds) do the timed
 * work. FixedUpdate advances the timers and the spear length. The _attacking flag, the
 * losing-balance flag and the drop timer block new decisions until they clear, and resetState is
 * the shared teardown for attacks, hits, death and state changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class OgreBossBrain : NPCBrain
{
	/// <summary>
	/// Inspector data for one action state; its index in ActionStates is the state number given to
	/// AddAction and EnterActionState.
	/// </summary>
	[System.Serializable]
	public class OgreBossActionState
	{
		public string Name = "Unaware";
		[Tooltip("Where the ogre is trying to get to in this state")]
		public OgreDestination TargetDestination;
		[Tooltip("How close to be to target destination to use InRange actions")]
		public float TargetRange = 1f;
		[Tooltip("How close to be to target destination to use FarRange actions")]
		public float MaxFarRange = 1000f;
		[Tooltip("Which actions to cycle between when in close range")]
		public OgreBossAction[] InRangeActionPool;
		[Tooltip("Which actions to cycle between when at far range")]
		public OgreBossAction[] FarRangeActionPool;
		[Tooltip("Any additional actions to be added to the state for use as default actions if neither pool can be used")]
		public OgreBossAction[] AdditionalDefaultActions;
		/// <summary>
		/// Used only when PlatformLevels is set and the ogre and player stand on different levels;
		/// Awake registers this pool and FarRangeDiffPlatPool only in that case.
		/// </summary>
		public OgreBossAction[] InRangeDiffPlatPool;
		public OgreBossAction[] FarRangeDiffPlatPool;
	}

	/// <summary>
	/// The numeric values are the action ids given to AddAction and stored in _actionChoice; EMPTY
	/// is registered with a null delegate.
	/// </summary>
	public enum OgreBossAction
	{
		EMPTY		=0,
		Wait		=1,
		Move		=2,
		UpSpearAttack=3,
		SideSpearAttack=4,
		SpinAttack	=5,
		ThrowBombs	=6,
		LoseBalance =7,
		Jump = 8,
		Fall = 9
	}

	/// <summary>
	/// Selects what ChooseAction, moveAction and faceDirForAction measure distance and direction
	/// to.
	/// </summary>
	public enum OgreDestination
	{
		Player,
		LavaSwitches
	}

	const string HURT_ANIM_PARAM = "hurt";
	const string WALKING_ANIM_PARAM = "Walking";
	const string ATTACKING_ANIM_PARAM = "Attacking";
	const string ANIM_SPEED = "AnimSpeed";
	const string SPIN_ANIM_SPEED = "SpinAnimSpeed";
	const string EXTENDING_PARAM = "extending";
	const string RETRACT_PARAM = "retracting";
	const string LOSING_BALANCE_PARAM = "LosingBalance";

	/// <summary>
	/// All Vector2 ranges below are read as x = minimum and y = maximum for Random.Range.
	/// </summary>
	public Vector2 WaitDurationRange;
	public Vector2 WalkFarToPlayerDurationRange;
	public Vector2 WalkNearToPlayerDurationRange;
	public Vector2 WalkFarToSwitchDurationRange;
	public Vector2 WalkNearToSwitchDurationRange;

	public Vector2 UpSpearActionDelayRange;
	public Vector2 SideSpearActionDelayRange;
	public Vector2 SpinAttackActionDelayRange;
	public Vector2 SpinAttackDurationRange;
	public Vector2 ThrowBombsActionDelayRange;

	public GameObject SpinAttackFrames;
	public CapsuleCollider2D SpinAttackDamagerA;
	public CapsuleCollider2D SpinAttackDamagerB;
	public CapsuleCollider2D SpinAttackDamagerC;
	public CapsuleCollider2D SpinAttackDamagerD;
	public Rigidbody2D ThrowProjectilePrefab;

	public 	float 	MovementSpeed = 4f;
	public 	float 	MovementDeceleration = 0.92f;
	public 	float 	AttackDecel = 0.3f;
	public 	float 	FrozenAnimSpeed = 0.5f;
	public 	float 	JumpStrength = 11f;

	/// <summary>
	/// Each multiplier scales the push distance that HandleAttacked, OnHitByTrap or HitByThrowable
	/// apply through MovePosition.
	/// </summary>
	public 	float 	KnockbackFromAttacksMult = 0.5f;
	public 	float 	KnockbackFromTrapsMult = 0.5f;
	public 	float 	KnockbackFromStonesMult = 0.5f;
	public 	float 	LavaStunTime = 1f;
	public 	int 	ExtraLavaFallDamage = 50;

	/// <summary>
	/// FixedUpdate moves the spin animation speed from InitialSpinSpeed toward FinalSpinSpeed at
	/// SpinSpeedAccel per second; with the defaults it takes (2 - 0.5) / 2 = 0.75 s.
	/// </summary>
	public	float 	InitialSpinSpeed = 0.5f;
	public	float 	FinalSpinSpeed = 2f;
	public	float 	SpinSpeedAccel = 2f;

	/// <summary>
	/// OnThrowComplete ends the throw attack after this many throws, but OnThrow only launches for
	/// counts 0, 1 and 2.
	/// </summary>
	public int NumThrows = 3;
	/// <summary>
	/// Compared with the NPCID.ID of objects reported to OnSpinInterceptedObject; only a match is
	/// thrown back.
	/// </summary>
	public string NpcidToDeflect = "ogre_bomb";

	/// <summary>
	/// Period of the looping timer that spawns spear force effects; it only ticks while a spear is
	/// still extending.
	/// </summary>
	public float SpearForceEffectInterval = 0.25f;

	public float SpearForceDistIntoCap = 3f;

	#region Spear Attack Up Properties
	[Header("Up Spear Properties")]

	public float UpSpearExtendDuration = 0.3f;
	public float UpSpearReturnDuration = 0.5f;
	public float UpSpearStayExtendedDuration = 0.25f;
	/// <summary>
	/// Spear length, in the parent's local units, reached when extension finishes; setUpSpearLength
	/// turns it into position and scale.
	/// </summary>
	public float UpSpearStretchTargetLength = 3.5f;
	/// <summary>
	/// When false, the tip collider is switched off while the spear retracts.
	/// </summary>
	public bool UpSpearTipDamagesOnReturn = true;

	public Transform UpSpearStartPos;
	public Transform UpSpear;
	public GameObject UpSpearForceRef;
	public BoxCollider2D UpSpearCap;
	public GameObject UpSpearHitboxFrames;
	public Animator UpSpearVisual;

	#endregion

	#region Spear Attack Side Properties

	[Header("Side Spear Properties")]

	public float SideSpearExtendDuration = 0.3f;
	public float SideSpearReturnDuration = 0.5f;
	public float SideSpearStayExtendedDuration = 0.25f;
	public float SideSpearStretchTargetLength = 3.5f;
	public bool SideSpearTipDamagesOnReturn = true;

	public Transform SideSpearStartPos;
	public Transform SideSpear;
	public GameObject SideSpearForceRef;
	public BoxCollider2D SideSpearCap;
	public GameObject SideSpearHitboxFrames;
	public Animator SideSpearVisual;

	#endregion

	#region Throw Properties

	[Header("Throw 1 Properties")]

	public Vector2 Throw1VelocityMin;
	public Vector2 Throw1VelocityMax;
	public Transform Throw1Position;

	[Header("Throw 2 Properties")]

	public Vector2 Throw2VelocityMin;
	public Vector2 Throw2VelocityMax;
	public Transform Throw2Position;

	[Header("Throw 3 Properties")]

	public Vector2 Throw3VelocityMin;
	public Vector2 Throw3VelocityMax;
	public Transform Throw3Position;

	#endregion

	#region Spin Deflect Properties
	[Header("Spin Deflect Properties")]

	public Vector2 SpinDeflectVelocityMin;
	public Vector2 SpinDeflectVelocityMax;
	public Transform SpinDeflectPosition;

	#endregion

	#region Spear Properties

	[Header("Spear Properties")]

	public Easing.Flow SpearExtendEaseFlow;
	public Easing.Function SpearExtendEaseFunction;
	public Easing.Flow SpearRetractEaseFlow;
	public Easing.Function SpearRetractEaseFunction;
	public PooledObject SpearForceEffect;
	public AnimationClip SpearAttackAnimRef;

	/// <summary>
	/// Their normal shapes are captured in Awake and swapped with the SpearExtend frames by
	/// OnSpearExtendHitbox and OnEndSpearExtendHitbox.
	/// </summary>
	public CapsuleCollider2D PhysicalCollider;
	public CapsuleCollider2D TriggerCollider;
	public HitboxFrame SpearExtendPhysicalColliderFrame;
	public HitboxFrame SpearExtendTriggerColliderFrame;

	public GameObject VulnerableHead;

	#endregion

	/// <summary>
	/// ChooseAction casts from the ogre to this point; if nothing in LookBehindBlockers is hit and
	/// the state allows LoseBalance, LoseBalance wins over every other choice.
	/// </summary>
	public Transform LookBehind;
	public LayerMask LookBehindBlockers;

	/// <summary>
	/// Order matters: nextSwitchTarget walks these indices back and forth.
	/// </summary>
	public Switch[] LavaSwitches;
	/// <summary>
	/// doLavaRebound reads element 0 first, so this must be non-empty before the ogre can touch
	/// river lava.
	/// </summary>
	public PathController[] LavaReboundControllers;

	public OgreBossActionState[] ActionStates;

	#region Animations

	[Header("Animations")]
	public string UpwardsAttackAnimName = "ogre_boss_up_spear_anim";
	public string SideAttackAnimName = "ogre_boss_side_spear_anim";
	public string SpinAttackAnimName = "ogre_boss_spin_anim";
	public string ThrowBombsAnimName = "ogre_throw_bombs_anim";
	public string LosingBalanceAnimName = "ogre_losing_balance_anim";
	public string RiverLavaStunAnimName = "ogreboss_hurt_anim";
	public string JumpAnimName = "ogreboss_jump_anim";
	public float LosingBalanceDuration = 1f;

	#endregion

	/// <summary>
	/// Delay after an up-spear extension starts before the targeted lava switch is activated.
	/// </summary>
	public float TimeToHitSwitch = 0.2f;

	#region Sounds

	public AudioClip hurt_sound;
	public AudioClip spear_attack_sound;
	public AudioClip spinspear_start_sound;
	public AudioClip spear_spin_sound;

	#endregion

	#region Platforming
	/// <summary>
	/// When null, every platform-level check, the diff-platform pools, jumping, dropping and
	/// platform collision toggling are skipped.
	/// </summary>
	public PlatformLevelsAccessor PlatformLevels;
	#endregion

	public UnityEngine.Events.UnityEvent OnDeath;

	NPClookbelow _lookBelow;

	AnimParams.Bool _attacking;
	Easing.EasingDelegate _spearExtendEasingDelegate;
	Easing.EasingDelegate _spearRetractEasingDelegate;
	AnimParams.Bool _hurt;
	AnimParams.Bool _walking;
	/// <summary>
	/// A single value written here goes to the body animator and both spear visual animators.
	/// </summary>
	AnimParams.MultiAnimatorFloat _animSpeed;
	AnimParams.Float _spinAnimSpeed;
	AnimParams.Bool _extendingSpear;
	AnimParams.Bool _retractingSpear;
	AnimParams.TimedBool _losingBalance;

	Timer _spinAttackTimer;
	Timer _spearForceEffectTimer;
	Timer _timeToHitSwitchTimer;
	/// <summary>
	/// Serves two phases in turn: first the wait before drop, then the collision-ignore window that
	/// drop restarts it for.
	/// </summary>
	Timer _dropTimer;

	/// <summary>
	/// For both spear caps, frame 0 is applied while extending and frame 1 once fully extended or
	/// retracting.
	/// </summary>
	HitboxFrame[]	_spinAttackFrames;
	HitboxFrame[]	_upSpearCapHitboxFrames;
	HitboxFrame[]	_sideSpearCapHitboxFrames;
	HitboxFrame 	_normalPhysicalColliderFrame;
	HitboxFrame 	_normalTriggerColliderFrame;

	/// <summary>
	/// Elapsed time of the current spear phase; it is reset to zero at the start of extension and
	/// again at the start of retraction.
	/// </summary>
	float			_extendingSpearT;
	float			_defaultGravity;

	/// <summary>
	/// ChooseAction increments before reading, so EnterActionState's -1 makes the next pick index
	/// 0, while the initial 0 makes the first pick index 1.
	/// </summary>
	int				_prevInRangeActionIndex = 0;
	int 			_prevFarRangeActionIndex = 0;
	int				_prevInRangeDiffPlatIndex = 0;
	int				_prevFarRangeDiffPlatIndex = 0;
	int				_throwCount = 0;
	/// <summary>
	/// Written by ChooseAction and read by moveAction to pick the near or far walk duration.
	/// </summary>
	bool 			_inRange = false;
	/// <summary>
	/// -1 means the next user picks the closest switch; the value stays an index into LavaSwitches.
	/// </summary>
	int				_currentSwitchTarget = 0;
	/// <summary>
	/// Step, -1 or +1, that nextSwitchTarget adds to the current switch index; it flips at either
	/// end of the array.
	/// </summary>
	int				_dirForNextSwitch = -1;

	/// <summary>
	/// Copied from the Up or Side spear settings when an extension starts, so FixedUpdate's spear
	/// code drives whichever spear is active.
	/// </summary>
	float			_extendDuration;
	float 			_stayExtendedDuration;
	float 			_returnDuration;
	float			_targetSpearLength;
	float 			_upSpearAnimSpeed;
	float 			_sideSpearAnimSpeed;

	/// <summary>
	/// Set per spear at extension start so the shared FixedUpdate code calls the right retract,
	/// length and force-effect routines.
	/// </summary>
	delegate void SpearStageDelegate();
	SpearStageDelegate		_beginRetractCallback;
	delegate void SpearUpdateDelegate(float length);
	SpearUpdateDelegate		_spearUpdateCallback;
	SpearStageDelegate		_onSpearForceEffectCallback;

	/// <summary>
	/// While true, FixedUpdate returns at once; only OnReturnFromPath or OnEnemyReset clears it.
	/// </summary>
	bool			_pathing = false;

	/// <summary>
	/// Bombs this boss has thrown, newest pushed to the front; RemoveActiveBombs destroys what it
	/// still holds.
	/// </summary>
	List<GameObject> _activeBombs;

	AudioSource		_audioSource;

	/// <summary>
	/// Sent by spinAttackAction with the boss transform attached.
	/// </summary>
	public class SpinStartedEvent : EventNotifier.Event
	{	
		public const string NAME = "OGRE_SPIN_START";

		public Transform BossPosition;

		public SpinStartedEvent(Transform bossPosition) : base(NAME)
		{
			BossPosition = bossPosition;
		}
	}

	/// <summary>
	/// Sent by resetState whenever it stops a spin timer that was still running.
	/// </summary>
	public class SpinFinishedEvent : EventNotifier.Event
	{	
		public const string NAME = "OGRE_SPIN_END";

		public SpinFinishedEvent() : base(NAME)
		{
		}
	}

	/// <summary>
	/// Both levels are recomputed only when the actor lands, so while airborne the last landed
	/// level is kept.
	/// </summary>
	int _ourPlatformLevel;
	int _playerPlatformLevel;
	bool _wasGrounded = false;
	bool _playerWasGrounded = false;
	/// <summary>
	/// Set by AdditionalTriggerReactions and cleared at the end of every FixedUpdate, so it only
	/// reflects the latest trigger report.
	/// </summary>
	bool _onJumper = false;

	const float MIN_TARGET_DIST = 1.5f;
	const float TARGET_DIST_INTERVAL = 4f;

	const string RIVER_LAVA_ID = "river_lava";
	const string LAVA_FALL_ID = "lava_fall";
	const int MAX_ACTIVE_BOMBS = 6;

	/// <summary>
	/// Wait before drop runs; drop also lowers the ogre by this same amount.
	/// </summary>
	const float DROP_DELAY = 0.35f;
	const float DROP_COLLISION_IGNORE_TIME = 0.35f;

	protected override void Awake()
	{
		// Runs first because _anim and _moveForward, used throughout, come from the base class.
		base.Awake();

		_audioSource 				= GetComponent<AudioSource>();
		_lookBelow 					= GetComponent<NPClookbelow>();
		_hurt 						= new AnimParams.Bool(_anim, HURT_ANIM_PARAM);
		_attacking 					= new AnimParams.Bool(_anim, ATTACKING_ANIM_PARAM);
		_walking 					= new AnimParams.Bool(_anim, WALKING_ANIM_PARAM);

		// The spear visuals are active only while their AnimParams wrappers are built and are
		// hidden again right after; spear attacks show them later.
		UpSpearVisual.gameObject.SetActive(true);
		SideSpearVisual.gameObject.SetActive(true);

		_animSpeed 					= new AnimParams.MultiAnimatorFloat(new AnimParams.Float(_anim, ANIM_SPEED), new AnimParams.Float(UpSpearVisual, ANIM_SPEED), new AnimParams.Float(SideSpearVisual, ANIM_SPEED));

		UpSpearVisual.gameObject.SetActive(false);
		SideSpearVisual.gameObject.SetActive(false);

		_spinAnimSpeed 				= new AnimParams.Float(_anim, SPIN_ANIM_SPEED);
		_extendingSpear				= new AnimParams.Bool(_anim, EXTENDING_PARAM);
		_retractingSpear			= new AnimParams.Bool(_anim, RETRACT_PARAM);
		_losingBalance 				= new AnimParams.TimedBool(_anim, LOSING_BALANCE_PARAM, LosingBalanceDuration);

		_spearExtendEasingDelegate 	= Easing.GetFunction(SpearExtendEaseFunction, SpearExtendEaseFlow);
		_spearRetractEasingDelegate = Easing.GetFunction(SpearRetractEaseFunction, SpearRetractEaseFlow);

		// Every child must carry a HitboxFrameVisualizer; the spin hitbox events index up to 5, so
		// at least six children are needed.
		_spinAttackFrames 			= new HitboxFrame[SpinAttackFrames.transform.childCount]; 
		for(int i = 0; i < SpinAttackFrames.transform.childCount; i++)
		{
			_spinAttackFrames[i] 	= SpinAttackFrames.transform.GetChild(i).GetComponent<HitboxFrameVisualizer>().Data;
		}

		_upSpearCapHitboxFrames 	= new HitboxFrame[UpSpearHitboxFrames.transform.childCount];
		for(int i = 0; i < UpSpearHitboxFrames.transform.childCount; i++)
		{
			_upSpearCapHitboxFrames[i] = UpSpearHitboxFrames.transform.GetChild(i).GetComponent<HitboxFrameVisualizer>().Data;
		}

		_sideSpearCapHitboxFrames 	= new HitboxFrame[SideSpearHitboxFrames.transform.childCount];
		for(int i = 0; i < SideSpearHitboxFrames.transform.childCount; i++)
		{
			_sideSpearCapHitboxFrames[i] = SideSpearHitboxFrames.transform.GetChild(i).GetComponent<HitboxFrameVisualizer>().Data;
		}


		// Saved so OnReturnFromPath can restore gravity after RunPath sets it to zero.
		_defaultGravity 			= _moveForward.rigi.gravityScale;

		// The 1 s duration is replaced by a random one in spinAttackAction; when it completes it
		// calls OnAttackComplete.
		_spinAttackTimer 			= new Timer(1f, false, false, OnAttackComplete);
		_spearForceEffectTimer 		= new Timer(SpearForceEffectInterval, true, true, OnSpearForceEffect);
		_timeToHitSwitchTimer 		= new Timer(TimeToHitSwitch, false, false, OnUpSpearActivateSwitch);

		_dropTimer 					= new Timer(DROP_DELAY, false, false, drop);

		_activeBombs 				= new List<GameObject>(MAX_ACTIVE_BOMBS);

		// Snapshots the colliders' starting shape for OnEndSpearExtendHitbox to restore.
		_normalPhysicalColliderFrame.GatherHitboxData(PhysicalCollider);
		_normalTriggerColliderFrame.GatherHitboxData(TriggerCollider);

		_upSpearAnimSpeed 			= SpearAttackAnimRef.length / (UpSpearExtendDuration + UpSpearStayExtendedDuration + UpSpearReturnDuration);
		_sideSpearAnimSpeed 		= SpearAttackAnimRef.length / (SideSpearExtendDuration + SideSpearStayExtendedDuration + SideSpearReturnDuration);

		// Every enum value needs an entry here; a pool holding a value missing from this map
		// throws KeyNotFoundException in the loops below.
		var actionDelegateMap = new Dictionary<OgreBossAction, NPCBrain.DoActionDelegate>()
		{
			{OgreBossAction.EMPTY, null},
			{OgreBossAction.Wait, waitAction},
			{OgreBossAction.Move, moveAction},
			{OgreBossAction.UpSpearAttack, upSpearAttackAction},
			{OgreBossAction.SideSpearAttack, sideSpearAttackAction},
			{OgreBossAction.SpinAttack, spinAttackAction},
			{OgreBossAction.ThrowBombs, throwBombsAction},
			{OgreBossAction.LoseBalance, loseBalanceAction},
			{OgreBossAction.Jump, jumpAction},
			{OgreBossAction.Fall, fallAction}
		};

		// Each action in every pool is registered under state index i with its enum value as id,
		// which is what hasActionInCurrentState checks later.
		for(int i = 0; i < ActionStates.Length; i++)
		{
			var state = ActionStates[i];

			for(int j = 0; j < state.InRangeActionPool.Length; j++)
			{
				var newAction = state.InRangeActionPool[j];

				AddAction(actionDelegateMap[newAction], i, (int)newAction);
			}

			for(int j = 0; j < state.FarRangeActionPool.Length; j++)
			{
				var newAction = state.FarRangeActionPool[j];

				AddAction(actionDelegateMap[newAction], i, (int)newAction);
			}

			for(int j = 0; j < state.AdditionalDefaultActions.Length; j++)
			{
				var newAction = state.AdditionalDefaultActions[j];

				AddAction(actionDelegateMap[newAction], i, (int)newAction);
			}

			if(PlatformLevels != null)
			{
				for(int j = 0; j < state.InRangeDiffPlatPool.Length; j++)
				{
					var newAction = state.InRangeDiffPlatPool[j];

					AddAction(actionDelegateMap[newAction], i, (int)newAction);
				}

				for(int j = 0; j < state.FarRangeDiffPlatPool.Length; j++)
				{
					var newAction = state.FarRangeDiffPlatPool[j];

					AddAction(actionDelegateMap[newAction], i, (int)newAction);
				}
			}
		}

	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void BecomeAware()
	{

	}

	/// <summary>
	/// Pool positions reset only on a real state change. The switch target resets on every call
	/// into a LavaSwitches state. A negative initialActionDelay leaves ActionDelay as it is.
	/// </summary>
	public void EnterActionState(int state, bool resetBossBehavior, float initialActionDelay)
	{
		if(state != CurrentActionState)
		{
			_prevInRangeActionIndex = -1;
			_prevFarRangeActionIndex = -1;
			_prevInRangeDiffPlatIndex = -1;
			_prevFarRangeDiffPlatIndex = -1;
			CurrentActionState = state;
		}


		if(ActionStates[state].TargetDestination == OgreDestination.LavaSwitches)
		{
			_currentSwitchTarget = -1;
		}

		if(resetBossBehavior)
		{
			// Clears the hit flash, the animator and all attack state before the new state starts
			// acting.
			_hitStunVisualizer.ResetMaterial();
			AnimatorExtensions.Reset(_anim);
			resetState();
			if(initialActionDelay >= 0f)
			{
				ActionDelay = initialActionDelay;
			}
		}

	}

	/// <summary>
	/// Priority is: LoseBalance when the look-behind ray is clear, then Jump on a jumper when the
	/// player is higher, then Fall when a drop is possible, then the pools. Each pool rotates, for
	/// example with [Move, SideSpearAttack, Wait] and previous index 2, the index becomes 3, wraps
	/// to 0 and Move is chosen.
	/// </summary>
	protected override void ChooseAction()
	{
		var state = ActionStates[CurrentActionState];

		if(hasActionInCurrentState((int)OgreBossAction.LoseBalance))
		{
			Vector2 diff = LookBehind.position - transform.position;
			if(!Physics2D.Raycast(transform.position, diff.normalized, diff.magnitude, LookBehindBlockers))
			{
				_actionChoice = (int)OgreBossAction.LoseBalance;
				return;
			}
		}


		if(_onJumper && hasActionInCurrentState((int)OgreBossAction.Jump) && shouldBePlatforming())
		{
			_actionChoice = (int)OgreBossAction.Jump;
			return;
		}

		if(hasActionInCurrentState((int)OgreBossAction.Fall) && shouldBeDropping())
		{
			_actionChoice = (int)OgreBossAction.Fall;
			return;
		}


		// Holds the x position of whichever target the state uses, player or switch.
		var playerPos = 0f;

		var distIsDiffPlat = false;
		var inDiffPlat = false;

		switch(state.TargetDestination)
		{
			case OgreDestination.Player:
				{
					playerPos = PlayerReference.Transform.position.x;

					// On different levels, in range still uses horizontal distance only. Far range
					// also needs the levels at most one apart and the straight-line distance
					// within MaxFarRange. Levels 3 and 1 that are out of range fail and fall to
					// the default action.
					if(PlatformLevels != null && _playerPlatformLevel != _ourPlatformLevel)
					{
						distIsDiffPlat = true;
						var dist = Mathf.Abs(playerPos - transform.position.x);

						_inRange = dist <= state.TargetRange; 

						inDiffPlat = _inRange || (Mathf.Abs(_playerPlatformLevel - _ourPlatformLevel) <= 1 && Vector2.Distance(PlayerReference.Transform.position, transform.position) <= state.MaxFarRange);
					}	
				}
				break;
			case OgreDestination.LavaSwitches:
				{
					// Lazily picks the closest switch after EnterActionState has cleared the
					// target to -1.
					if(_currentSwitchTarget < 0)
					{
						_currentSwitchTarget = closestLavaSwitch();
					}

					playerPos = LavaSwitches[_currentSwitchTarget].transform.position.x;
				}
				break;
		}

		// Same level, no PlatformLevels, or switch target: both range checks use horizontal
		// distance only.
		if(!distIsDiffPlat)
		{
			var dist = Mathf.Abs(playerPos - transform.position.x);

			_inRange = dist <= state.TargetRange; 

			inDiffPlat = _inRange || dist <= state.MaxFarRange;
		}

		if(!inDiffPlat)
		{
			chooseDefaultAction();
			return;
		}

		// The different-level pools are checked first, and then the ordinary in-range and far
		// pools. An empty pool is skipped to the next branch.
		if(PlatformLevels != null && _inRange && _ourPlatformLevel != _playerPlatformLevel && state.InRangeDiffPlatPool.Length > 0)
		{
			_prevInRangeDiffPlatIndex++;

			if(_prevInRangeDiffPlatIndex >= state.InRangeDiffPlatPool.Length)
			{
				_prevInRangeDiffPlatIndex = 0;
			}

			_actionChoice = (int)state.InRangeDiffPlatPool[_prevInRangeDiffPlatIndex];
		}
		else if(PlatformLevels != null && inDiffPlat && _ourPlatformLevel != _playerPlatformLevel && state.FarRangeDiffPlatPool.Length > 0)
		{
			_prevFarRangeDiffPlatIndex++;

			if(_prevFarRangeDiffPlatIndex >= state.FarRangeDiffPlatPool.Length)
			{
				_prevFarRangeDiffPlatIndex = 0;
			}

			_actionChoice = (int)state.FarRangeDiffPlatPool[_prevFarRangeDiffPlatIndex];
		}
		else if(_inRange && state.InRangeActionPool.Length > 0)
		{
			_prevInRangeActionIndex++;
			
			if(_prevInRangeActionIndex >= state.InRangeActionPool.Length)
			{
				_prevInRangeActionIndex = 0;
			}

			_actionChoice = (int)state.InRangeActionPool[_prevInRangeActionIndex];
		}
		else if(state.FarRangeActionPool.Length > 0)
		{
			_prevFarRangeActionIndex++;
			
			if(_prevFarRangeActionIndex >= state.FarRangeActionPool.Length)
			{
				_prevFarRangeActionIndex = 0;
			}

			_actionChoice = (int)state.FarRangeActionPool[_prevFarRangeActionIndex];
		}
		else
		{
			chooseDefaultAction();
		}

	}

	/// <summary>
	/// Falls back to Move, then Wait, then EMPTY, depending on what the current state registered.
	/// </summary>
	void chooseDefaultAction()
	{
		if(hasActionInCurrentState((int)OgreBossAction.Move))
		{
			_actionChoice = (int)OgreBossAction.Move;
		}
		else if(hasActionInCurrentState((int)OgreBossAction.Wait))
		{
			_actionChoice = (int)OgreBossAction.Wait;
		}
		else
		{
			_actionChoice = (int)OgreBossAction.EMPTY;
		}
	}

	protected override bool CanAct()
	{
		// The base check runs last, so the ogre never acts mid-attack, mid-stumble or mid-drop,
		// whatever the base allows.
		return !_attacking.Value && !_losingBalance.Value && !_dropTimer.IsRunning && base.CanAct();
	}

	protected override void UpdateActionDelay()
	{
		// Freezing the countdown here means an action's delay only starts counting once the
		// attack, stumble or drop has cleared.
		if(!_attacking.Value && !_losingBalance.Value && !_dropTimer.IsRunning)
		{
			base.UpdateActionDelay();
		}
	}

	protected override void FixedUpdate()
	{
		if(_pathing)
		{
			return;
		}

		if(_spinAttackTimer.IsRunning)
		{
			_spinAttackTimer.update();

			// The target speed is halved while frozen, with defaults 2 × 0.5 = 1, and approached
			// by at most SpinSpeedAccel × fixedDeltaTime each step.
			_spinAnimSpeed.Value = MathExtensions.Approach(_spinAnimSpeed.Value, FinalSpinSpeed * (IsFrozen ? FrozenAnimSpeed : 1f), SpinSpeedAccel * Time.fixedDeltaTime);
		}

		// Platform levels and timers advance before the base update each step; _dropTimer's
		// callbacks (drop, dropComplete) can fire from here.
		updatePlatformLevels();
		_losingBalance.Update();
		_timeToHitSwitchTimer.update();
		_dropTimer.update();

		base.FixedUpdate();

		// Extension lasts extendDuration + stayExtendedDuration. After extendDuration the spear is
		// held: force effects stop, the side cap switches to its extended frame and the force
		// references are hidden.
		if(_extendingSpear.Value)
		{
			// Frozen time runs at FrozenAnimSpeed, so frozen spears move slower by the same factor
			// as their animations.
			_extendingSpearT += Time.fixedDeltaTime * (IsFrozen ? FrozenAnimSpeed : 1f);
			if(_extendingSpearT >= _extendDuration + _stayExtendedDuration)
			{
		 		_extendingSpear.Value = false;
				_beginRetractCallback.Invoke();
			}
			else
			{
				_spearUpdateCallback.Invoke(_spearExtendEasingDelegate(_extendingSpearT, 0f, _targetSpearLength, _extendDuration));

				if(_extendingSpearT < _extendDuration)
				{
					_spearForceEffectTimer.update();
				}
				else
				{
					if(SideSpearCap.gameObject.activeInHierarchy)
					{
						SideSpearCap.ApplyHitboxData(_sideSpearCapHitboxFrames[1]);
					}

					if(UpSpearForceRef != null)
					{
						UpSpearForceRef.SetActive(false);
					}

					if(SideSpearForceRef != null)
					{
						SideSpearForceRef.SetActive(false);
					}
				}
			}
		}
		else if(_retractingSpear.Value)
		{
			_extendingSpearT += Time.fixedDeltaTime * (IsFrozen ? FrozenAnimSpeed : 1f);
			if(_extendingSpearT >= _returnDuration)
			{
		 		_retractingSpear.Value = false;
				disableExtendedSpear();
			}
			else
			{
				// The easing receives the target as start value and its negative as change, so the
				// length goes from the full length toward zero over returnDuration.
				_spearUpdateCallback.Invoke(_spearRetractEasingDelegate(_extendingSpearT, _targetSpearLength, -_targetSpearLength, _returnDuration));
			}
		}

		// Cleared each step so a jumper only counts while its trigger keeps reporting.
		_onJumper = false;
	}

	protected override void ApplyDeath()
	{
		base.ApplyDeath();

		// Clears attacks and hitboxes, stops any pending drop and sends the same collision state a
		// finished drop leaves, before disabling this component so FixedUpdate stops.
		resetState();
		_dropTimer.Paused = true;
		togglePlatformCollision(false);

		enabled = false;

		if(OnDeath != null)
		{
			OnDeath.Invoke();
		}
	}

	protected override void OnEnemyReset(EventNotifier.Event e)
	{
		base.OnEnemyReset(e);

		// Pausing after reset keeps both timers idle until an action restarts them.
		_spinAttackTimer.reset();
		_spinAttackTimer.Paused = true;

		_timeToHitSwitchTimer.reset();
		_timeToHitSwitchTimer.Paused = true;

		_pathing = false;
		_currentSwitchTarget = 0;
		_wasGrounded = false;
		_playerWasGrounded = false;
		_onJumper = false;
	}

	#region Actions

	void waitAction()
	{
		// Re-applies the current direction so the sprite scale matches _moveForward.dir.
		faceDir(_moveForward.dir);

		_walking.Value = false;
		_moveForward.deceleration = BURN_INTERVAL;
		ActionDelay = Random.Range(WaitDurationRange.x, WaitDurationRange.y);
	}

	/// <summary>
	/// _attacking stays true until OnJump clears it, so CanAct blocks new actions until the jump
	/// impulse is applied.
	/// </summary>
	void jumpAction()
	{
		stopWalking();

		_attacking.Value = true;
		_moveForward.deceleration = 0.1f;

		_anim.Play(JumpAnimName);

		ActionDelay = 0.1f;
	}

	void OnJump()
	{
		_attacking.Value = false;

		transform.SetY(transform.position.y + 0.1f);

		// Replaces the whole velocity, so horizontal motion stops when the jump starts.
		_moveForward.rigi.velocity = new Vector2(0f, JumpStrength);
	}

	/// <summary>
	/// Starts the DROP_DELAY wait that ends in drop; the drop timer running also blocks CanAct and
	/// the delay countdown.
	/// </summary>
	public void fallAction()
	{
		_moveForward.deceleration = 0.95f;
		_dropTimer.reset(DROP_DELAY);
		_dropTimer.Loops = true; 
		_dropTimer.Callback = drop;
		_dropTimer.start();

		// Keeps horizontal speed and sets a small downward vertical speed.
		_moveForward.rigi.velocity = new Vector2(_moveForward.rigi.velocity.x, -0.1f);

		ActionDelay = 0.2f;
	}

	void loseBalanceAction()
	{
		// The timed bool counts down LosingBalanceDuration in FixedUpdate and blocks decisions
		// until it ends.
		_losingBalance.ResetAndStart(true);

		_anim.Play(LosingBalanceAnimName);

		_moveForward.deceleration = 0.5f;

		ActionDelay = 0.01f;
	}

	void moveAction()
	{
		// Replaced by the switch below for both destinations; the random walk time comes from the
		// near or far range according to _inRange.
		var actionDelayRange = _inRange ? new Vector2(WalkNearToPlayerDurationRange.x, WalkNearToPlayerDurationRange.y) : new Vector2(WalkFarToPlayerDurationRange.x, WalkFarToPlayerDurationRange.y);

		switch(ActionStates[CurrentActionState].TargetDestination)
		{
			case OgreDestination.Player:
				actionDelayRange = _inRange ? new Vector2(WalkNearToPlayerDurationRange.x, WalkNearToPlayerDurationRange.y) : new Vector2(WalkFarToPlayerDurationRange.x, WalkFarToPlayerDurationRange.y);
				break;
			case OgreDestination.LavaSwitches:
				actionDelayRange = _inRange ? new Vector2(WalkNearToSwitchDurationRange.x, WalkNearToSwitchDurationRange.y) : new Vector2(WalkFarToSwitchDurationRange.x, WalkFarToSwitchDurationRange.y);
				break;
		}


		ActionDelay = Random.Range(actionDelayRange.x, actionDelayRange.y);

		_animSpeed.Value = IsFrozen ? FrozenAnimSpeed : 1f;

		_moveForward.deceleration = MovementDeceleration;

		faceDirForAction(true);

		// Walking starts only when _lookBelow is not blocked; OnWalkStep then applies
		// MovementSpeed on each step.
		if(!_lookBelow.Blocked)
		{
			_walking.Value = true;
		}
	}

	void upSpearAttackAction()
	{
		// With platforms in use and the player as target, the up spear runs only when the player
		// is on a higher level; otherwise it returns without setting a delay or attacking.
		if(PlatformLevels != null && ActionStates[CurrentActionState].TargetDestination == OgreDestination.Player && _ourPlatformLevel >= _playerPlatformLevel)
		{
			return;
		}
		attack(UpwardsAttackAnimName, UpSpearActionDelayRange);
	}

	void sideSpearAttackAction()
	{
		attack(SideAttackAnimName, SideSpearActionDelayRange);
	}

	void spinAttackAction()
	{
		// Each spin gets its own random length; when it elapses, OnAttackComplete ends the attack.
		_spinAttackTimer.reset(Random.Range(SpinAttackDurationRange.x, SpinAttackDurationRange.y));
		_spinAttackTimer.start();
		_spinAnimSpeed.Value = InitialSpinSpeed;

		attack(SpinAttackAnimName, SpinAttackActionDelayRange);

		GlobalEvents.SendEvent(new SpinStartedEvent(transform));
	}

	void throwBombsAction()
	{
		// OnThrow picks the throw slot from this count, so it must restart at zero for each
		// volley.
		_throwCount = 0;
		attack(ThrowBombsAnimName, ThrowBombsActionDelayRange);
	}

	void attack(string attackAnim, Vector2 actionDelayRange)
	{
		// Faces the target without platform steering, so attacks always aim at the player or
		// switch.
		faceDirForAction(false);

		// stopWalking zeroes deceleration only if walking, so AttackDecel must be set after it.
		stopWalking();
		_moveForward.deceleration = AttackDecel;

		_anim.Play(attackAnim);

		_attacking.Value = true;
		ActionDelay = Random.Range(actionDelayRange.x, actionDelayRange.y);
	}

	void OnAttackComplete()
	{
		resetState();
	}

	void OnThrowComplete()
	{
		// With NumThrows 3, the third completion brings the count to 3 and ends the attack through
		// resetState.
		_throwCount++;
		if(_throwCount >= NumThrows)
		{
			OnAttackComplete();
		}
	}

	public void OnHurtSound()
	{
		// Pitch is BURN_INTERVAL plus up to 0.2. Volume is random, scaled by the global sfx
		// volume.
		_audioSource.pitch = BURN_INTERVAL + Random.Range(0.0f,0.2f);
		_audioSource.PlayOneShot(hurt_sound, Random.Range(BURN_INTERVAL,1.1f) * AudioSfxController.GetSfxVolume());
	}

	public void OnSpearAttackSound()
	{
		_audioSource.pitch = BURN_INTERVAL + Random.Range(0.0f,0.2f);
		_audioSource.PlayOneShot(spear_attack_sound, Random.Range(BURN_INTERVAL,1.1f) * AudioSfxController.GetSfxVolume());
	}

	public void OnSpinStartSound()
	{
		_audioSource.pitch = BURN_INTERVAL + Random.Range(0.0f,0.2f);
		_audioSource.PlayOneShot(spinspear_start_sound, Random.Range(BURN_INTERVAL,1.1f) * AudioSfxController.GetSfxVolume());
	}

	public void OnSpinSound()
	{
		// Unlike the other sounds, the spin sound's pitch runs from 0.9 to 1.1.
		_audioSource.pitch = 0.9f + Random.Range(0.0f,0.2f);
		_audioSource.PlayOneShot(spear_spin_sound, Random.Range(BURN_INTERVAL,1.1f) * AudioSfxController.GetSfxVolume());
	}

	public void OnWalkStep()
	{
		// Speed is re-applied on each step while walking; if either look sensor is blocked, the
		// walk stops instead.
		if(_walking.Value)
		{
			if(!_lookBelow.Blocked && !_lookForward.Blocked)
			{
				_moveForward.speed = MovementSpeed;
			}
			else
			{
				stopWalking();
			}
		}
	}

	/// <summary>
	/// The single-box events put frame N of _spinAttackFrames on damager A and switch off B, C and
	/// D. The paired events use two frames.
	/// </summary>
	void OnSpinAttackHitbox0()
	{
		setSpinAttackHitbox(0);
	}

	void OnSpinAttackHitbox1()
	{
		setSpinAttackHitbox(1);
	}

	void OnSpinAttackHitbox2()
	{
		setSpinAttackHitbox(2);
	}

	void OnSpinAttackHitbox3()
	{
		setSpinAttackHitbox(3);
	}

	void OnSpinAttackHitbox4()
	{
		setSpinAttackHitbox(4);
	}

	void OnSpinAttackHitbox5()
	{
		setSpinAttackHitbox(5);
	}

	void OnSpinAttackHitbox03()
	{
		setSpinAttackHitboxes(0, 3);
	}

	void OnSpinAttackHitbox14()
	{
		setSpinAttackHitboxes(1, 4);
	}

	void OnSpinAttackHitbox25()
	{
		setSpinAttackHitboxes(2, 5);
	}

	/// <summary>
	/// Only damager A stays active, sized and placed from the chosen frame.
	/// </summary>
	void setSpinAttackHitbox(int boxIndex)
	{
		SpinAttackDamagerA.gameObject.SetActive(true);
		SpinAttackDamagerB.gameObject.SetActive(false);
		SpinAttackDamagerA.size = _spinAttackFrames[boxIndex].Size;
		SpinAttackDamagerA.transform.SetLocalPosition2D(_spinAttackFrames[boxIndex].Offset);

		SpinAttackDamagerC.gameObject.SetActive(false);
		SpinAttackDamagerD.gameObject.SetActive(false);
	}

	/// <summary>
	/// A and B take the two frames' size and offset; C and D are only switched on and keep their
	/// own shape.
	/// </summary>
	void setSpinAttackHitboxes(int boxIndexA, int boxIndexB)
	{
		SpinAttackDamagerA.gameObject.SetActive(true);
		SpinAttackDamagerB.gameObject.SetActive(true);

		SpinAttackDamagerA.size = _spinAttackFrames[boxIndexA].Size;
		SpinAttackDamagerB.size = _spinAttackFrames[boxIndexB].Size;

		SpinAttackDamagerA.transform.SetLocalPosition2D(_spinAttackFrames[boxIndexA].Offset);
		SpinAttackDamagerB.transform.SetLocalPosition2D(_spinAttackFrames[boxIndexB].Offset);

		SpinAttackDamagerC.gameObject.SetActive(true);
		SpinAttackDamagerD.gameObject.SetActive(true);
	}

	void OnSpinAttackRemoveHitbox()
	{
		SpinAttackDamagerA.gameObject.SetActive(false);
		SpinAttackDamagerB.gameObject.SetActive(false);
		SpinAttackDamagerC.gameObject.SetActive(false);
		SpinAttackDamagerD.gameObject.SetActive(false);
	}

	public void OnSpinInterceptedObject(Transform obj)
	{
		var id = obj.GetComponent<NPCID>();

		if(id != null && id.ID == NpcidToDeflect)
		{
			// Picks a random side and mirrors the deflect point's local x to match. A local (1.5,
			// 2) thrown left spawns at (-1.5, 2) from the boss.
			int throwDir = Random.value < 0.5f ? -1 : 1;
			Vector2 pos = SpinDeflectPosition.localPosition;
			pos.x *= throwDir;
			pos += (Vector2)transform.position;

			onThrow(pos, SpinDeflectVelocityMin, SpinDeflectVelocityMax, throwDir);
		}
	}

	void OnThrow()
	{
		// Counts above 2 launch nothing, whatever NumThrows says.
		switch(_throwCount)
		{
			case 0:
				onThrow(Throw1Position.position, Throw1VelocityMin, Throw1VelocityMax);
				break;
			case 1:
				onThrow(Throw2Position.position, Throw2VelocityMin, Throw2VelocityMax);
				break;
			case 2:
				onThrow(Throw3Position.position, Throw3VelocityMin, Throw3VelocityMax);
				break;
		}
	}

	void onThrow(Vector2 throwPos, Vector2 vMin, Vector2 vMax, int overrideDir = 0)
	{
		Vector2 velocity = new Vector2(Random.Range(vMin.x, vMax.x), Random.Range(vMin.y, vMax.y));

		// A zero override means use the sign of the current facing; the deflect path passes ±1 to
		// ignore facing.
		int dir = overrideDir == 0 ? Mathf.RoundToInt(Mathf.Sign(_moveForward.dir)) : overrideDir;

		velocity.x *= dir;

		Rigidbody2D proj;
		// Takes a pooled instance when the prefab has PooledObject, otherwise instantiates a fresh
		// copy.
		PooledObject poProj = ThrowProjectilePrefab.GetComponent<PooledObject>();
		if(poProj != null)
		{
			proj = poProj.Retain().GetComponent<Rigidbody2D>();
		}
		else
		{
			proj = Instantiate(ThrowProjectilePrefab);
		}

		// Stops the new projectile from colliding with spin damager C.
		Physics2D.IgnoreCollision(SpinAttackDamagerC, proj.GetComponent<Collider2D>());

		proj.transform.SetPosition2D(throwPos);
		proj.velocity = velocity;
		proj.transform.SetScaleX(dir);

		var bomb = proj.GetComponent<projectile>();

		if(bomb != null)
		{
			// At capacity one entry is popped before the new bomb is pushed to the front, keeping
			// the list bounded by MAX_ACTIVE_BOMBS.
			if(_activeBombs.Count >= MAX_ACTIVE_BOMBS)
			{
				_activeBombs.Pop();
			}

			_activeBombs.PushFront(bomb.gameObject);
			// The bomb leaves the list through this callback when it is destroyed.
			bomb.OnDestroyedCallback = onBombDestroyed;
		}

	}

	void onBombDestroyed(GameObject destroyed)
	{
		_activeBombs.Remove(destroyed);
	}

	public void RemoveActiveBombs()
	{
		// Destroys each tracked bomb that is still alive; the list entries themselves are left for
		// onBombDestroyed to remove.
		for(int i = 0; i < _activeBombs.Count; i++)
		{
			if(_activeBombs[i] != null)
			{
				Destroy(_activeBombs[i]);
			}
		}
	}

	void OnUpSpearActivateSwitch()
	{
		// Runs from _timeToHitSwitchTimer. It activates the current target, picked lazily if
		// unset, then moves the target one step along the array.
		if(LavaSwitches.Length == 0)
		{
			return;
		}

		if(_currentSwitchTarget < 0)
		{
			_currentSwitchTarget = closestLavaSwitch();
		}

		LavaSwitches[_currentSwitchTarget].Activate();

		nextSwitchTarget();
	}

	/// <summary>
	/// Loads the up-spear settings into the shared spear fields. It shows the shaft, cap and
	/// visual, and places the spear at length 0. It restarts the force-effect timer and calls
	/// complete on it, then starts the switch timer.
	/// </summary>
	void OnBeginExtendUpSpear()
	{
		_extendingSpear.Value = true;
		_retractingSpear.Value = false;

		_extendingSpearT = 0f;
		_extendDuration = UpSpearExtendDuration;
		_stayExtendedDuration = UpSpearStayExtendedDuration;
		_returnDuration = UpSpearReturnDuration;
		_beginRetractCallback = OnBeginRetractUpSpear;
		_targetSpearLength = UpSpearStretchTargetLength;
		UpSpear.gameObject.SetActive(true);
		UpSpearCap.gameObject.SetActive(true);

		UpSpearVisual.gameObject.SetActive(true);

		UpSpearVisual.speed = _upSpearAnimSpeed;

		if(UpSpearForceRef != null)
		{
			UpSpearForceRef.SetActive(true);
		}

		UpSpearCap.ApplyHitboxData(_upSpearCapHitboxFrames[0]);

		_animSpeed.Value = IsFrozen ? FrozenAnimSpeed : 1f;
		_spearUpdateCallback = setUpSpearLength;
		_onSpearForceEffectCallback = addUpSpearForceEffect;
		_spearForceEffectTimer.resetAndStart();

		setUpSpearLength(0f);

		_spearForceEffectTimer.complete();

		// The switch timer starts on every up-spear extension, whichever destination the state
		// uses.
		_timeToHitSwitchTimer.resetAndStart();
	}

	/// <summary>
	/// Hands FixedUpdate over to the retract branch, restarts its clock and snaps the spear to full
	/// length. The cap stays on only if UpSpearTipDamagesOnReturn is set.
	/// </summary>
	void OnBeginRetractUpSpear()
	{
		_extendingSpear.Value = false;
		_retractingSpear.Value = true;
		_extendingSpearT = 0f;

		UpSpear.gameObject.SetActive(true);
		UpSpearCap.gameObject.SetActive(UpSpearTipDamagesOnReturn);
		UpSpearVisual.gameObject.SetActive(true);

		if(UpSpearForceRef != null)
		{
			UpSpearForceRef.SetActive(false);
		}

		UpSpearCap.ApplyHitboxData(_upSpearCapHitboxFrames[1]);
		
		setUpSpearLength(UpSpearStretchTargetLength);
	}

	/// <summary>
	/// Same setup as the up spear using the side settings, except no switch timer is started.
	/// </summary>
	void OnBeginExtendSideSpear()
	{
		_extendingSpear.Value = true;
		_retractingSpear.Value = false;

		_extendingSpearT = 0f;
		_extendDuration = SideSpearExtendDuration;
		_stayExtendedDuration = SideSpearStayExtendedDuration;
		_returnDuration = SideSpearReturnDuration;
		_beginRetractCallback = OnBeginRetractSideSpear;
		_targetSpearLength = SideSpearStretchTargetLength;

		SideSpear.gameObject.SetActive(true);
		SideSpearCap.gameObject.SetActive(true);
		SideSpearVisual.gameObject.SetActive(true);

		SideSpearVisual.speed = _sideSpearAnimSpeed;

		if(SideSpearForceRef != null)
		{
			SideSpearForceRef.SetActive(true);
		}

		SideSpearCap.ApplyHitboxData(_sideSpearCapHitboxFrames[0]);

		_animSpeed.Value = IsFrozen ? FrozenAnimSpeed : 1f;
		_spearUpdateCallback = setSideSpearLength;
		_onSpearForceEffectCallback = addSideSpearForceEffect;
		_spearForceEffectTimer.resetAndStart();

		setSideSpearLength(0f);

		_spearForceEffectTimer.complete();
	}

	void OnBeginRetractSideSpear()
	{
		_extendingSpear.Value = false;
		_retractingSpear.Value = true;
		_extendingSpearT = 0f;
		
		SideSpear.gameObject.SetActive(true);
		SideSpearCap.gameObject.SetActive(SideSpearTipDamagesOnReturn);
		SideSpearVisual.gameObject.SetActive(true);

		if(SideSpearForceRef != null)
		{
			SideSpearForceRef.SetActive(false);
		}

		SideSpearCap.ApplyHitboxData(_sideSpearCapHitboxFrames[1]);
		
		setSideSpearLength(SideSpearStretchTargetLength);
	}

	void OnReturnFromPath(Transform pathedObject)
	{
		// Undoes what RunPath and RunJumpPath switched off; gravity comes back to the value saved
		// in Awake.
		_pathing = false;
		_moveForward.rigi.gravityScale = _defaultGravity;
		_moveForward.enabled = true;
		_lookForward.enabled = true;
		_lookBelow.enabled = true;
		PhysicalCollider.enabled = true;
		TriggerCollider.enabled = true;
	}

	void OnSpearForceEffect()
	{
		if(_onSpearForceEffectCallback != null)
		{
			_onSpearForceEffectCallback.Invoke();
		}
	}

	void OnSpearExtendHitbox()
	{
		// The head object is active only while the spear-extend collider shapes are applied.
		VulnerableHead.SetActive(true);

		PhysicalCollider.ApplyHitboxData(SpearExtendPhysicalColliderFrame);
		TriggerCollider.ApplyHitboxData(SpearExtendTriggerColliderFrame);
	}

	void OnEndSpearExtendHitbox()
	{
		VulnerableHead.SetActive(false);

		PhysicalCollider.ApplyHitboxData(_normalPhysicalColliderFrame);
		TriggerCollider.ApplyHitboxData(_normalTriggerColliderFrame);
	}

	// Additional triggers that may occur while AI is active
	protected override bool AdditionalTriggerReactions(GameObject target)
	{
		// Only raises the flag; ChooseAction acts on it if the state allows Jump and the player is
		// higher.
		if(target.tag == "jumper")
		{
			_onJumper = true;
		}


		return base.AdditionalTriggerReactions(target);
	}

	#endregion

	#region System Reaction Callbacks
	protected override void ResetStun()
	{
		base.ResetStun();

		_attacking.Value = false;
		_hurt.Value = false;

		// Restores animation speed, kept slow if the ogre is still frozen.
		_animSpeed.Value = IsFrozen ? FrozenAnimSpeed : 1f;
	}

	protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
	{
		base.HandleAttacked(target, heroAttack);

		// The base reaction still runs when invulnerable; only the knockback is skipped.
		if(Invulnerable)
		{
			return;
		}

		if(target.gameObject.tag == "heroattack")
		{
			// Horizontal push of direction × pushpower × KnockbackFromAttacksMult, applied as a
			// position move rather than a force.
			_moveForward.rigi.MovePosition((Vector2)transform.position + new Vector2(heroAttack.Direction * target.GetComponent<heroattack>().pushpower * KnockbackFromAttacksMult, 0f));
		}
		else if(target.gameObject.tag == "companionattack")
		{
			// Companion attacks push along the sign of the attacker's x scale times its
			// pushmultiplier.
			_moveForward.rigi.MovePosition((Vector2)transform.position + new Vector2(Mathf.RoundToInt(Mathf.Sign(target.transform.localScale.x))*target.GetComponent<NPCID>().pushmultiplier * KnockbackFromAttacksMult, 0f));
		}
	}

	protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
	{
		base.OnHurtThresholdBroken(target, heroAttack);

		resetState();
	}

	public override void HitByPip(GameObject target)
	{
		base.HitByPip(target);
		
		if(!Invulnerable)
		{
			_hurt.Value = true;

			resetState();
			
			_moveForward.deceleration = 0.85f;
			
			// An ice aura slows the body and spear animations until onIceFreezeComplete restores
			// speed 1.
			if(PlayerReference.PipScript.CurrentAura.Affinity == NPCID.Affinity.Ice)
			{
				_animSpeed.Value = FrozenAnimSpeed;
			}

		}
	}

	protected override void onIceFreezeComplete()
	{
		base.onIceFreezeComplete();
		_animSpeed.Value = 1f;
	}

	public override void HitByThrowable(thrownitem throwable)
	{
		base.HitByThrowable(throwable);

		if(!Invulnerable)
		{
			_moveForward.deceleration = 0.92f;
			// Pushes the way the throwable was travelling, by PushPower × KnockbackFromStonesMult.
			_moveForward.rigi.MovePosition((Vector2)transform.position + new Vector2(Mathf.RoundToInt(Mathf.Sign(throwable.CachedVelocity.x)) * throwable.PushPower * KnockbackFromStonesMult, 0f));
		}
	}
	
	public override void OnHitByTrap(GameObject trapObject)
	{
		base.OnHitByTrap(trapObject);
		
		if(!Invulnerable)
		{
			_moveForward.deceleration = 0.85f;
			
			NPCID id = trapObject.GetComponent<NPCID>();
			// River lava deals extra damage, plays the stun animation, stuns and sends the ogre
			// along the nearest rebound path. Lava falls cause no push. Any other trap pushes
			// against the sign of its x scale.
			if(id.ID == RIVER_LAVA_ID)
			{
				_hurt.Value = true;

				_npcid.Damage(ExtraLavaFallDamage, trapObject);

				_anim.Play(RiverLavaStunAnimName);
				resetState();
				stun(LavaStunTime, MinorHitStunActionDelay);
				doLavaRebound();
			}
			else if(id.ID != LAVA_FALL_ID)
			{
				_moveForward.rigi.MovePosition((Vector2)transform.position + new Vector2(Mathf.RoundToInt(Mathf.Sign(trapObject.transform.lossyScale.x))*-1*id.pushmultiplier * KnockbackFromTrapsMult, 0f));
			}
		}
	}

	#endregion

	#region Utility

	/// <summary>
	/// Horizontal distance only. Starting at 1000 means switches farther than that are never
	/// picked, and an empty or all-distant array returns 0.
	/// </summary>
	int closestLavaSwitch()
	{
		float closestDist = 1000f;
		int foundInd = 0;
		for(int i = 0; i < LavaSwitches.Length; i++)
		{
			float dist = Mathf.Abs(LavaSwitches[i].transform.position.x - transform.position.x);
			if(dist < closestDist)
			{
				closestDist = dist;
				foundInd = i;
			}
		}

		return foundInd;
	}

	/// <summary>
	/// Chooses the controller nearest in straight-line distance, defaulting to element 0 if none is
	/// nearer than 1000.
	/// </summary>
	void doLavaRebound()
	{
		float closestDist = 1000f;
		PathController closestController = LavaReboundControllers[0];
		for(int i = 0; i < LavaReboundControllers.Length; i++)
		{
			float dist = Vector2.Distance(LavaReboundControllers[i].transform.position, transform.position);
			if(dist < closestDist)
			{
				closestDist = dist;
				closestController = LavaReboundControllers[i];
			}
		}
  
		RunPath(closestController);
	}

	/// <summary>
	/// Freezes physics and sensors and sets _pathing so FixedUpdate skips everything until the
	/// controller calls OnReturnFromPath.
	/// </summary>
	public void RunPath(PathController pather)
	{
		_moveForward.rigi.gravityScale = 0f;
		_moveForward.rigi.velocity = Vector2.zero;
		_moveForward.rigi.angularVelocity = 0f;
		_moveForward.enabled = false;
		_lookForward.enabled = false;
		_lookBelow.enabled = false;
		_pathing = true;
		pather.RunPaths(OnReturnFromPath, transform);
	}

	/// <summary>
	/// Also clears attacks, marks the animator ungrounded and disables both colliders;
	/// OnReturnFromPath turns them back on.
	/// </summary>
	public void RunJumpPath(PathController pather)
	{
		resetState();

		_anim.SetBool("grounded", false);

		PhysicalCollider.enabled = false;
		TriggerCollider.enabled = false;

		RunPath(pather);
	}

	/// <summary>
	/// Steps with _dirForNextSwitch and reverses at the ends. With three switches, index 0 and step
	/// -1 gives 1; index 2 and step +1 gives 1.
	/// </summary>
	void nextSwitchTarget()
	{
		int nextTarget = _currentSwitchTarget + _dirForNextSwitch;
		if(nextTarget < 0 || nextTarget >= LavaSwitches.Length)
		{
			_dirForNextSwitch = -_dirForNextSwitch;
			nextTarget = _currentSwitchTarget + _dirForNextSwitch;
		}

		_currentSwitchTarget = nextTarget;
	}

	/// <summary>
	/// The shaft is centred at half the length and the cap sits at the tip. For length 2, the shaft
	/// is at start.y + 1 with y scale 40 and the cap at start.y + 2.
	/// </summary>
	void setUpSpearLength(float length)
	{
		UpSpear.SetLocalPosition2D(UpSpearStartPos.localPosition.x, UpSpearStartPos.localPosition.y + length * 0.5f);
		UpSpear.SetScaleY(length * 20f);

		UpSpearCap.transform.SetLocalPosition2D(UpSpearStartPos.localPosition.x, UpSpearStartPos.localPosition.y + length);
	}

	void setSideSpearLength(float length)
	{
		// Same layout along x: shaft midpoint at half length, cap at full length.
		SideSpear.SetLocalPosition2D(SideSpearStartPos.localPosition.x + length * 0.5f, SideSpearStartPos.localPosition.y);
		SideSpear.SetScaleX(length * 20f);

		SideSpearCap.transform.SetLocalPosition2D(SideSpearStartPos.localPosition.x + length, SideSpearStartPos.localPosition.y);
	}

	void addUpSpearForceEffect()
	{
		if(SpearForceEffect == null)
		{
			return;
		}

		var effect = (SpearForceEffect.Retain());

		// Reversed while retracting, mirrored with the boss's facing and turned -90° to point up,
		// then placed SpearForceDistIntoCap above the cap.
		effect.transform.SetScale2D(_retractingSpear.Value ? -1 : 1, Mathf.Sign(transform.lossyScale.x));
		effect.transform.rotation = Quaternion.identity;
		effect.transform.Rotate(0f, 0f, -90f);

		effect.transform.SetPosition2D((Vector2)UpSpearCap.transform.position + Vector2.up * SpearForceDistIntoCap);
	}

	void addSideSpearForceEffect()
	{
		if(SpearForceEffect == null)
		{
			return;
		}

		var effect = (SpearForceEffect.Retain());

		// x scale follows facing, reversed while retracting, and the effect sits
		// SpearForceDistIntoCap beyond the cap along the move direction.
		effect.transform.SetScale2D(Mathf.Sign(transform.lossyScale.x) * (_retractingSpear.Value ? -1 : 1), 1f);
		effect.transform.rotation = Quaternion.identity;

		effect.transform.SetPosition2D((Vector2)SideSpearCap.transform.position + Vector2.right * Mathf.Sign(_moveForward.dir) * SpearForceDistIntoCap);
	}

	void resetState()
	{
		// The spin-finished event is sent only when a running spin is actually cut off here.
		if(_spinAttackTimer.IsRunning)
		{
			_spinAttackTimer.Paused = true;
			GlobalEvents.SendEvent(new SpinFinishedEvent());
		}

		disableExtendedSpear();

		_extendingSpear.Value = false;
		_retractingSpear.Value = false;
		_walking.Value = false;
		_attacking.Value = false;
		_animSpeed.Value = IsFrozen ? FrozenAnimSpeed : 1f;
		_spinAnimSpeed.Value = 1f;

	
		// Ends losing balance at once so CanAct is no longer blocked by it.
		_losingBalance.Complete();


		// Removes spin damagers and restores the normal collider shape, whichever attack was
		// active.
		OnSpinAttackRemoveHitbox();
		OnEndSpearExtendHitbox();

	}

	void disableExtendedSpear()
	{
		UpSpear.gameObject.SetActive(false);
		UpSpearCap.gameObject.SetActive(false);
		UpSpearVisual.gameObject.SetActive(false);

		SideSpear.gameObject.SetActive(false);
		SideSpearCap.gameObject.SetActive(false);
		SideSpearVisual.gameObject.SetActive(false);

		// Pausing the switch timer means an up spear cut short before TimeToHitSwitch does not
		// activate a switch.
		_timeToHitSwitchTimer.Paused = true;
	}

	void stopWalking()
	{
		if(_walking.Value)
		{
			_walking.Value = false;
			_moveForward.deceleration = 0f;
		}
	}

	/// <summary>
	/// allowPlatforming is true only from moveAction, so walking can head to a jump point while
	/// attacks always face the target.
	/// </summary>
	void faceDirForAction(bool allowPlatforming)
	{
		var state = ActionStates[CurrentActionState];

		switch(state.TargetDestination)
		{
			case OgreDestination.Player:
				if(allowPlatforming && shouldBePlatforming())
				{
					faceDir(facePlatform());
				}
				else
				{
					faceTowardPlayer();
				}
				break;
			case OgreDestination.LavaSwitches:
				if(_currentSwitchTarget < 0)
				{
					_currentSwitchTarget = closestLavaSwitch();
				}

				var s = LavaSwitches[_currentSwitchTarget];

				faceDir(Mathf.RoundToInt(Mathf.Sign(s.transform.position.x - transform.position.x)));
				break;
		}
	}

	void faceTowardPlayer()
	{
		faceDir(Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x - transform.position.x)));
	}

	int facePlatform()
	{
		float myX = transform.position.x;
		// Faces the x position PlatformLevels reports for jumping up from the current level.
		return Mathf.RoundToInt(Mathf.Sign(PlatformLevels.GetClosestXPosForJumpUpward(myX, _ourPlatformLevel) - myX));
	}

	void faceDir(int dir)
	{
		_moveForward.dir = dir;
		transform.SetScaleX(dir);
	}

	bool shouldBePlatforming()
	{
		if(PlatformLevels == null)
		{
			return false;
		}

		return _playerPlatformLevel > _ourPlatformLevel;
	}

	bool shouldBeDropping()
	{
		if(PlatformLevels == null)
		{
			return false;
		}

		// A drop needs the player on a lower level, within 3 units horizontally, and no platform
		// just below the collider's bottom. That bottom is checked at the centre and 0.6 to each
		// side, and any hit cancels the drop.
		if(_playerPlatformLevel < _ourPlatformLevel && Mathf.Abs(PlayerReference.Transform.position.x - transform.position.x) < 3f)
		{
			Vector2 axisCentre = (Vector2)transform.position + PhysicalCollider.offset;
			axisCentre.y -= PhysicalCollider.size.y * 0.5f;
			// Starts 0.2 above the collider's bottom edge so the first cast also catches the
			// platform the ogre stands on.
			axisCentre.y += 0.2f;

			LayerMask groundMask = GameLayers.GetLayerMask(GameLayers._8_PLATFORMS);

			// Vertical cast to see if landing spot is free
			var hit = Physics2D.Raycast(axisCentre, Vector2.down, 0.4f, groundMask);

			if(hit.collider != null)
			{
				return false;
			}

			axisCentre.x += 0.6f;

			hit = Physics2D.Raycast(axisCentre, Vector2.down, BURN_INTERVAL, groundMask);

			if(hit.collider != null)
			{
				return false;
			}

			// Undoes the +0.6 and moves a further 0.6 the other way, ending 0.6 left of centre.
			axisCentre.x -= 1.2f;

			hit = Physics2D.Raycast(axisCentre, Vector2.down, BURN_INTERVAL, groundMask);

			return hit.collider == null;
		}

		return false;
	}

	void drop()
	{
		// Sends the toggle with true, lowers the ogre and starts the DROP_COLLISION_IGNORE_TIME
		// phase that ends in dropComplete.
		togglePlatformCollision(true);
		transform.SetY(transform.position.y - DROP_DELAY);
		
		_dropTimer.reset(DROP_COLLISION_IGNORE_TIME);
		_dropTimer.Callback = dropComplete;
		_dropTimer.Loops = true;
		_dropTimer.start();
	}

	void dropComplete()
	{
		// Don't immediately reset action delay after this action
		_dropTimer.Loops = false;

		togglePlatformCollision(false);
	}

	void togglePlatformCollision(bool enable)
	{
		// Without PlatformLevels no event is sent.
		if(PlatformLevels == null)
		{
			return;
		}

		// One event object is built on first use and reused with its flag updated.
		if(_toggleCollisionEvent == null)
		{
			_toggleCollisionEvent = new PlatformAggregator.ToggleCollisionEvent(PhysicalCollider, TriggerCollider, enable);
		}
		else
		{
			_toggleCollisionEvent.EnableCollision = enable;
		}

		GlobalEvents.SendEvent(_toggleCollisionEvent);
	}

	PlatformAggregator.ToggleCollisionEvent _toggleCollisionEvent;

	void updatePlatformLevels()
	{
		if(PlatformLevels != null)
		{
			// Levels are recomputed only on the step an actor lands, so a mid-air player keeps the
			// level last landed on.
			if(_moveForward.grounded)
			{
				if(!_wasGrounded)
				{
					_wasGrounded = true;
					_ourPlatformLevel = PlatformLevels.GetPlatformLevelForActor(transform.position.y);
				}
			} 
			else 
			{
				_wasGrounded = false;
			}

			if(PlayerReference.PlayerScript.grounded)
			{
				if(!_playerWasGrounded)
				{
					_playerWasGrounded = true;
					_playerPlatformLevel = PlatformLevels.GetPlatformLevelForActor(PlayerReference.Transform.position.y);
				}
			} 
			else 
			{
				_playerWasGrounded = false;
			}
		}
	}

	#endregion
}
