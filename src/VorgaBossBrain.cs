/*
 * Drives a flying boss whose behaviour depends on the current action state, set by name through
 * EnterPhase. Each decision, ChooseAction ranks the options: an energy-ball spit first, then a
 * random minion summon, then a punch, and otherwise the next step of the state's movement
 * sequence. Each pick runs a callback registered in Awake. Attacks advance through timers and
 * animation-driven methods that share flags such as _attacking and _lockedMovementAttacking.
 * FixedUpdate ticks every timer, runs the punch approach and eases the body along
 * FlyingDestination. A pip hit drops the book along a stun path and clears every attack in
 * progress. Only during that stun, or the movement lock that follows it, can the boss be damaged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class VorgaBossBrain : NPCBrain {

   [Header("Vorga Properties")]
   public Collider2D PhysicalCollider;
   public Collider2D TriggerCollider;
   public Transform Shoulders;
   public Vector2 WaitDurationRange;
   public NemahDraiFlyingDestination FlyingDestination;
   public float ColliderXOffsetOnBounce = 2.0f;
   public float ColliderYOffsetOnBounce = -3.8f;
   public float BookYOffsetDuringPunch = 2.5f;
   public float WanderSpeed = 4.0f;
   public float WanderAccel = 4.0f;
   public float AttackingWanderSpeed = 1f;
   public float MinYForXWander = 4f;
   public float LockedXWanderBuffer = 2.5f;
   public bool FlipOnSpit;
   public ProjectileLauncher EnergyBallLauncher;
   public float SpitRotationOffsetRange = 10f;
   public GameObject MinionPortal;
   public HitboxFrameVisualizer MinionSpawnRegion;
   public GameObject[] SummonAPrefabs;
   public GameObject[] SummonBPrefabs;
   public GameObject[] SummonCPrefabs;
   public PlatformRange PunchRange;
   public PathController PunchUpwardsPath;
   public PathController PunchDownwardsPath;
   public GameObject[] Arms;
   public BoxCollider2D Fist;
   public Transform FistHitboxes;
   public GameObject PunchExplosionPrefab;
   public Transform PunchExplosionLocation;
   public AnimationCurve PunchApproachTargetSpeedCurve;
   public CascadingSpawner CascadingExplosions;
   public float PunchScreenShake = 2.0f;
   public float PunchActionDelay = 1.5f;
   public float PostPunchUpwardsBoost = 3.0f;
   public float SecondPostPunchUpwardsBoost = 5.0f;
   public float SecondPostPunchUpBoostDelay = 0.8f;

   public GameObject Book;
   public Transform BookHigherPos;
   public Transform BookLowerPos;
   public PathController BookStunnedPath;
   public float BookOnGroundScale = 0.5f;

   public float PostStunActionDelay = 3.0f;
   public float PostStunMovementLock = 0.5f;
   public float PostHurtUpwardsBoost = 5.0f;

   public GameObject[] HitGroundSlamFx;

   public float Deccel = 5.0f;

   public string SpitEnergyBallAnim = "vorgaboss_spit_anim";
   public string PreSummonAnim = "vorgaboss_pre_summon_anim";
   public string PunchAnim = "vorgaboss_punch_anim";
   public string BookLandedHurtAnim = "vorgaboss_booklanded_anim";

   [System.Serializable]
   public class VorgaActionState {
      public string Name = "Unaware";
      public VorgaAction[] AvailableAttacks;
      public VorgaAction[] MovementSequence;

      public float SpitCooldown;
      public int MaxEnergyBalls;

      public int MaxRemainingMinionsForSummon;
      public float PreSummonDuration;
      public Vector2 SummonCooldownRange;

      public float PunchCooldown;
      public float PunchApproachSpeed;
      public float PunchApproachAccel;
      public float PunchApproachMaxTime;
   }
   /// <summary>
   /// Each value's integer is the action id passed to AddAction and stored in _actionChoice. EMPTY
   /// is 0, which ChooseAction treats as "nothing chosen yet".
   /// </summary>
   public enum VorgaAction {
      EMPTY,
      Wait,
      FlyToLowDestination,
      FlyToHighDestination,
      SpitEnergyBall,
      Punch,
      SummonA,
      SummonB,
      SummonC
   }

   /// <summary>
   /// Indexed by CurrentActionState. Names are mapped to indices in Awake, so EnterPhase can select
   /// a phase by its Name.
   /// </summary>
   public VorgaActionState[] ActionStates;

   public UnityEvent OnSummonQuipCallback;
   public UnityEvent OnDiveForBookQuipCallback;
   public UnityEvent OnStunnedQuipCallback;

   private Rigidbody2D _rigidbody;
   /// <summary>
   /// Animator bools. While either _hurt or _attacking is true, CanAct refuses new actions. While
   /// _attacking is true, the action delay countdown is also frozen.
   /// </summary>
   private AnimParams.Bool _hurt;
   private List<GameObject> _spawnedProjectiles;

   private float _defaultColliderXOffset;
   private float _defaultColliderYOffset;
   private float _defaultBookYOffset;

   private float _wanderT;
   /// <summary>
   /// Current drift speed. It is kept between steps so the drift ramps toward its goal rather than
   /// jumping to it.
   /// </summary>
   private float _wanderSpeed;
   private float _homingSpeed;
   /// <summary>
   /// Grows when a portal is set up and is recounted from _spawnedMinions whenever a monster dies.
   /// It is compared against MaxRemainingMinionsForSummon.
   /// </summary>
   private int _numMinions;

   private Dictionary<string, int> _stateIndices;
   /// <summary>
   /// Position in the current state's MovementSequence. EnterPhase sets it to -1, so the first
   /// movement pick after a phase change is entry 0.
   /// </summary>
   private int _prevActionIndex;

   private Timer _summonCooldown;
   private VorgaAction[] _allSummons;
   /// <summary>
   /// Scratch buffer that ChooseAction refills with the summon actions the current state lists.
   /// Only its first numOptions entries are valid.
   /// </summary>
   private VorgaAction[] _summonOptions;

   private Timer _spitCooldown;
   private Timer _punchCooldown;
   private AnimParams.Bool _attacking;
   
   protected override void Awake() {
      base.Awake();
      _defaultColliderXOffset = PhysicalCollider.offset.x;
      _defaultColliderYOffset = PhysicalCollider.offset.y;

      _defaultBookYOffset = Book.transform.localPosition.y;

      _rigidbody = GetComponent<Rigidbody2D>();
      _hurt = new AnimParams.Bool(_anim, "hurt");
      _attacking = new AnimParams.Bool(_anim, "attacking");

      _spawnedProjectiles = new List<GameObject>();
      // The launcher reports destroyed balls back, so _activeEnergyBalls shrinks and the
      // MaxEnergyBalls cap in ChooseAction frees up again.
      EnergyBallLauncher.OnProjectileDestroyedCallback = OnEnergyBallDestroyed;

      _allSummons = new VorgaAction[3] {
            VorgaAction.SummonA,
            VorgaAction.SummonB,
            VorgaAction.SummonC
         };
      _summonOptions = new VorgaAction[_allSummons.Length];

      _activeEnergyBalls = new List<GameObject>();

      _lerper = GetComponent<PositionLerper>();
      // The lerper's completion and the time-out in FixedUpdate both end the punch approach
      // through the same method.
      _lerper.LerpCompleteCallback = onPunchLerpComplete;

      // Every action listed in any state must be a key here; otherwise the Dictionary indexer
      // below throws. EMPTY maps to a null callback.
      Dictionary<VorgaAction, DoActionDelegate> callbackLookup = new Dictionary<VorgaAction, DoActionDelegate> {
         {VorgaAction.EMPTY, null},
         {VorgaAction.Wait, waitAction},
         {VorgaAction.SpitEnergyBall, spitEnergyBallAction},
         {VorgaAction.Punch, punchAction},
         {VorgaAction.SummonA, summonAAction},
         {VorgaAction.SummonB, summonBAction},
         {VorgaAction.SummonC, summonCAction}
      };

      _stateIndices = new Dictionary<string, int>();
      for (int i = 0; i < ActionStates.Length; i++) {
         VorgaActionState state = ActionStates[i];
         // Dictionary.Add throws on a repeated Name, so each phase name must be unique.
         _stateIndices.Add(state.Name, i);
         for (int j = 0; j < state.AvailableAttacks.Length; j++) {
            VorgaAction action = state.AvailableAttacks[j];
            AddAction(callbackLookup[action], i, (int)action);
         }
         for (int j = 0; j < state.MovementSequence.Length; j++) {
            VorgaAction action = state.MovementSequence[j];
            AddAction(callbackLookup[action], i, (int)action);
         }
      }
   }

   protected override void Start() {
      base.Start();

      _spawnedMinions = new List<GameObject>();

      // Created and then completed at once, so no movement lock is running at the start. Drifting
      // is allowed, and CanBeAttackedByTarget stays false outside a stun.
      _postHurtMovementLockTimer = new Timer(PostStunMovementLock, false, true);
      _postHurtMovementLockTimer.complete();

      _postPunchSecondBoostTimer = new Timer(SecondPostPunchUpBoostDelay, false, false, onSecondUpBoost);

      // Fist hitbox frames are taken in child order, so child i backs OnFistHitbox(i). There must
      // be at least six children for the OnFistHitbox0–5 wrappers.
      _fistFrames = new HitboxFrameVisualizer[FistHitboxes.childCount];
      for (int i = 0; i < FistHitboxes.childCount; i++) {
         _fistFrames[i] = FistHitboxes.GetChild(i).GetComponent<HitboxFrameVisualizer>();
      }
      GlobalEvents.Listen("monsterkill", this, OnMinionDeath);
   }

   /// <summary>
   /// Empty body, so the base class's version is not run when the boss becomes aware.
   /// </summary>
   protected override void BecomeAware() {
   }

   /// <summary>
   /// Selects the named phase, or logs an error and keeps the current one. Either way, it restarts
   /// the movement sequence.
   /// </summary>
   public void EnterPhase(string actionState) {
      if (!_stateIndices.ContainsKey(actionState)) {
         Debug.LogError("NemahDraiBossBrain doesn't have a grounded action state named '" + actionState + "'!");
      } else {
         setActionState(_stateIndices[actionState]);
      }
      _prevActionIndex = -1;

      // Cooldown timers are built only on the first call, from that phase's values. Later phases
      // reuse them and only pass new durations when each timer is reset after its attack. The spit
      // timer is forced complete, so a spit is available at once.
      if (_spitCooldown == null) {
         _spitCooldown = new Timer(CurrentState.SpitCooldown, false, true);
         _spitCooldown.complete();
      }
      if (_summonCooldown == null) {
         _summonCooldown = new Timer(CurrentState.SummonCooldownRange.RandomValue(), false, true);
      }
      if (_punchCooldown == null) {
         _punchCooldown = new Timer(CurrentState.PunchCooldown, false, true);
      }
   }

   protected override bool CanAct() {
      // No new action starts while hurt, mid-attack or falling along the book stun path, on top of
      // whatever the base class checks.
      return !_hurt.Value && !_attacking.Value && !BookStunnedPath.IsRunning && base.CanAct();
   }
   protected override void UpdateActionDelay() {
      if (!_attacking.Value) {
         // The delay between actions does not count down while an attack animation is running.
         // Attacks therefore add their time to the delay they set.
         base.UpdateActionDelay();
      }
   }
   protected override void ChooseAction() {
      VorgaActionState state = ActionStates[CurrentActionState];

      _actionChoice = 0;

      // Spit wins when its cooldown is done, fewer live balls than MaxEnergyBalls exist, and the
      // phase lists it. The null checks cover calls made before EnterPhase has built the timers.
      if (_spitCooldown != null && _spitCooldown.Completed
         && _activeEnergyBalls.Count < state.MaxEnergyBalls
         && hasActionInCurrentState((int)VorgaAction.SpitEnergyBall)) {
         _actionChoice = (int)VorgaAction.SpitEnergyBall;
      } else if (_summonCooldown != null
         && _summonCooldown.Completed
         && _numMinions < state.MaxRemainingMinionsForSummon) {
         // Collects the summons this phase lists and picks one uniformly. For example, if only
         // SummonA and SummonC are listed, each gets a 50% chance. With none listed, the choice
         // stays 0 and falls through to punch or movement.
         int numOptions = 0;
         for (int i = 0; i < _allSummons.Length; i++) {
            if (hasActionInCurrentState((int)_allSummons[i])) {
               _summonOptions[numOptions] = _allSummons[i];
               numOptions++;
            }
         }
         if (numOptions > 0) {
            int rand = UnityEngine.Random.Range(0, numOptions);
            _actionChoice = (int)_summonOptions[rand];
         }
      }

      // Punch is chosen whenever its cooldown is done and the current state lists it.
      if (_actionChoice == 0 && _punchCooldown != null && _punchCooldown.Completed
         && hasActionInCurrentState((int)VorgaAction.Punch)) {
         _actionChoice = (int)VorgaAction.Punch;
      }
      
      // Movement actions cycle in order and wrap around. With a sequence of three entries,
      // successive picks use indices 0, 1, 2, 0, and so on.
      if (_actionChoice == 0 && state.MovementSequence.Length > 0) {
         _prevActionIndex++;
         if (_prevActionIndex >= state.MovementSequence.Length) {
            _prevActionIndex = 0;
         }
         _actionChoice = (int)state.MovementSequence[_prevActionIndex];
         _prevAction = (VorgaAction)_actionChoice;
      }
   }

   protected override void FixedUpdate() {
      // Cooldown and summon timers tick before base.FixedUpdate, so the base class already sees
      // this step's completions.
      if (_spitCooldown != null) {
         _spitCooldown.update();
      }
      if (_summonCooldown != null) {
         _summonCooldown.update();
      }
      if (_punchCooldown != null) {
         _punchCooldown.update();
      }
      if (_preSummonTimer != null) {
         _preSummonTimer.update();
      }
      _postHurtMovementLockTimer.update();
      _postPunchSecondBoostTimer.update();

      base.FixedUpdate();

      // slow down if we're not doing locked movement attacks
      if (!_lockedMovementAttacking) {
         // Outside the punch approach, each velocity axis moves toward zero by Deccel·dt per step.
         // For example, with Deccel 5 and dt 0.02, an upward 3 drops by 0.1 per step and reaches
         // zero in 30 steps.
         if (_rigidbody.velocity.sqrMagnitude > 0) {
            _rigidbody.velocity = new Vector2(_rigidbody.velocity.x.Approach(0f, Deccel * Time.fixedDeltaTime),
               _rigidbody.velocity.y.Approach(0f, Deccel * Time.fixedDeltaTime));
         }
      }
      if (_lockedMovementAttacking && _attackLerping) {
         _lockedMovementAttackT += Time.fixedDeltaTime;

         VorgaActionState state = CurrentState;
         // After PunchApproachMaxTime the approach ends, whether or not the target was reached.
         // onPunchLerpComplete clears _attackLerping, so this branch runs once.
         if (_lockedMovementAttackT > state.PunchApproachMaxTime) {
            onPunchLerpComplete();
         } else {
            // The curve sampled at elapsed/max time scales PunchApproachSpeed. The sign toward
            // _attackTargetX gives direction, so overshooting the target reverses the goal speed.
            // Actual speed eases toward that goal by PunchApproachAccel·dt and moves the
            // transform's X directly.
            float t = Mathf.Clamp01(_lockedMovementAttackT / state.PunchApproachMaxTime);
            float accel = PunchApproachTargetSpeedCurve.Evaluate(t);
            float goalSpeed = accel * state.PunchApproachSpeed;
            int dir = Mathf.RoundToInt(Mathf.Sign(_attackTargetX - transform.position.x));
            goalSpeed *= dir;
            _lockedMovementAttackSpeed = _lockedMovementAttackSpeed.Approach(goalSpeed, state.PunchApproachAccel * Time.fixedDeltaTime);
            transform.SetX(transform.position.x + _lockedMovementAttackSpeed * Time.fixedDeltaTime);
         }
      }

      // slowly drift towards the wander destination
      if (!_hurt.Value && !_lockedMovementAttacking && !_postHurtMovementLockTimer.IsRunning) {
         float goalSpeed = !_attacking.Value ? WanderSpeed : AttackingWanderSpeed;
         // _wanderT advances only while drifting, so the destination path pauses during hurt,
         // punches and the post-hurt lock.
         Vector2 wanderTarget = FlyingDestination.GetPositionAtTime(_wanderT);

         // Below MinYForXWander, the target X is clamped to within LockedXWanderBuffer of the
         // current X. For example, at x 10 with a buffer of 2.5, the target X is limited to
         // 7.5–12.5.
         if (transform.position.y < MinYForXWander) {
            wanderTarget.x = Mathf.Clamp(wanderTarget.x,
               transform.position.x - LockedXWanderBuffer, transform.position.x + LockedXWanderBuffer);
         }

         _wanderSpeed = _wanderSpeed.Approach(goalSpeed, WanderAccel * Time.fixedDeltaTime);
         transform.SetPosition2D(Vector2.MoveTowards(transform.position, wanderTarget, _wanderSpeed * Time.fixedDeltaTime));
         _wanderT += Time.fixedDeltaTime;
      }
   }
   protected override void ResetStun() {
      base.ResetStun();
      OnEnableLeftArm();
      // Only recovery from a pip hurt grants post-stun invincibility, pip recovery and an action
      // delay, all derived from PostStunActionDelay. It also starts the movement lock, during
      // which the boss stays hittable.
      if (_hurt.Value) {
         _hurt.Value = false;
         _invincibility = PostStunActionDelay * 58;
         _pipRecovery = PostStunActionDelay;
         ActionDelay = PostStunActionDelay;
         _postHurtMovementLockTimer.resetAndStart();
      }
   }
   
   protected override void ApplyDeath() {
      base.ApplyDeath();
      // Clears attacks and paths before disabling the component. Disabling stops FixedUpdate, so
      // no timer or drift runs after death.
      resetState();
      enabled = false;
   }
   
   public void DestroyAllProjectiles() {
      // Empties both lists and returns each entry that still exists to the pool.
      while(_spawnedProjectiles.Count > 0) {
         GameObject head = _spawnedProjectiles.Pop();
         if (head != null) {
            head.PooledRelease();
         }
      }

      while (_activeEnergyBalls.Count > 0) {
         GameObject head = _activeEnergyBalls.Pop();
         if (head != null) {
            head.PooledRelease();
         }
      }
   }
   
   public void DestroyAllMinions() {
      // Releases every tracked minion to the pool, skipping entries that are already gone.
      while (_spawnedMinions.Count > 0) {
         GameObject head = _spawnedMinions.Pop();
         if (head != null) {
            head.PooledRelease();
         }
      }
   }

   #region Action Callbacks
   private void waitAction() {
      // Every action pauses the second post-punch boost, so a pending second upward kick is
      // dropped once a new action begins.
      _postPunchSecondBoostTimer.Paused = true;
      ActionDelay = WaitDurationRange.RandomValue();
   }
   private void spitEnergyBallAction() {
      _postPunchSecondBoostTimer.Paused = true;
      if (FlipOnSpit) {
         // Faces opposite to the current facing before the spit.
         faceDir(transform.lossyScale.x < 0 ? 1 : -1);
      }
      _anim.Play(SpitEnergyBallAnim);
      _attacking.Value = true;
      // The cooldown restarts with the current phase's value, not the one the timer was built
      // with.
      _spitCooldown.reset(CurrentState.SpitCooldown);
      _spitCooldown.start();
      ActionDelay = 0.1f;
   }
   private void punchAction() {
      _postPunchSecondBoostTimer.Paused = true;
      faceTowardPlayer();
      // Marks the boss as locked in a movement attack. This stops the decelerating and the
      // drifting in FixedUpdate, and starts the approach toward the target X set just below.
      _lockedMovementAttacking = true;
      _anim.Play(PunchAnim);
      _attacking.Value = true;
      _rigidbody.velocity = Vector2.zero;
      _attackLerping = true;
      _lockedMovementAttackSpeed = 0f;
      _lockedMovementAttackT = 0f;

      OnUpdatePunchTarget();

      ActionDelay = PunchActionDelay;
      OnDisableLeftArm();
   }
   private void summonAAction() {
      summonAction(SummonAPrefabs);
   }
   private void summonBAction() {
      summonAction(SummonBPrefabs);
   }
   private void summonCAction() {
      summonAction(SummonCPrefabs);
   }
   private void summonAction(GameObject[] summons) {
      _postPunchSecondBoostTimer.Paused = true;
      OnDisableLeftArm();
      _currentSummons = summons;
      _summonCount = 0;
      // Clears any leftover summon trigger, so the summon only proceeds after onPreSummonComplete
      // sets it at the end of PreSummonDuration.
      _anim.ResetTrigger(SUMMON_TRIGGER);
      _anim.Play(PreSummonAnim);
      _attacking.Value = true;
      // Built on first use with the completion callback, and reset with the current phase's
      // duration after that.
      if (_preSummonTimer == null) {
         _preSummonTimer = new Timer(CurrentState.PreSummonDuration, false, true, onPreSummonComplete);
      } else {
         _preSummonTimer.reset(CurrentState.PreSummonDuration);
         _preSummonTimer.start();
      }
      ActionDelay = 0.5f;
   }
   #endregion

   private void OnMinionSpawn(GameObject spawned) {
      _spawnedMinions.Add(spawned);
   }

   private void OnMinionDeath(EventNotifier.Event e) {
      // The killed object may be a child of a minion, so the code climbs to its root before
      // comparing. Destroyed entries are pruned at the same time, and the count is taken from what
      // remains.
      GameObject monsterInstance = (e as monsterkill).monsterid;
      while (monsterInstance.transform.parent != null) {
         monsterInstance = monsterInstance.transform.parent.gameObject;
      }
      _spawnedMinions.RemoveAll(go => go == null || go == monsterInstance);
      _numMinions = _spawnedMinions.Count;
   }

   private void onPreSummonComplete() {
      _anim.SetTrigger(SUMMON_TRIGGER);
   }
   private void OnSpitEnergyBall() {
      // Rotation offset is uniform in [-range/2, range/2). For example, a range of 10 gives -5 to
      // 5 degrees.
      EnergyBallLauncher.LaunchVolley(EnergyBallLauncher.transform.position,
         Random.Range(0, SpitRotationOffsetRange) - SpitRotationOffsetRange/2);
   }
   private void OnSummonQuip() {
      // Each quip checks for a null event before invoking it.
      if (OnSummonQuipCallback != null) {
         OnSummonQuipCallback.Invoke();
      }
   }
   private void OnDiveForBookQuip() {
      if (OnDiveForBookQuipCallback != null) {
         OnDiveForBookQuipCallback.Invoke();
      }
   }
   private void OnStunnedQuip() {
      if (OnStunnedQuipCallback != null) {
         OnStunnedQuipCallback.Invoke();
      }
   }
   private void OnSummon() {
      // One portal per call, at a random point in the spawn region. It uses the prefab at
      // _summonCount, so this must not be called more times than the current set has prefabs.
      GameObject monsterPortal = MinionPortal.PooledRetain(MinionSpawnRegion.Data.GetRandomPosition(MinionSpawnRegion.transform.position));
      summonSpecificPortal(monsterPortal, 1, _currentSummons[_summonCount]);
      _summonCount++;
      // After the last prefab of the set, the arms return, the attack ends and the summon cooldown
      // restarts with a fresh random duration.
      if (_summonCount >= _currentSummons.Length) {
         OnEnableLeftArm();
         _attacking.Value = false;
         _summonCooldown.reset(CurrentState.SummonCooldownRange.RandomValue());
         _summonCooldown.start();
      }
   }
   private void summonSpecificPortal(GameObject monsterPortal, int count, GameObject monsterPrefab) {
      monsterportal mp = monsterPortal.GetComponent<monsterportal>();
      // The portal reports each spawned monster back, so it can be tracked for DestroyAllMinions
      // and the death recount.
      mp.OnSpawnCallback += OnMinionSpawn;
      mp.monster_type = monsterPrefab;
      mp.monster_amount = count;
      _numMinions += count;
   }
   
   private void OnAttackComplete() {
      _attacking.Value = false;
   }
   /// <summary>
   /// End of the downward punch path. It clears the attack flags, restarts the punch cooldown, and
   /// spawns an explosion at the fist's X and the marker's Y, plus a cascade from the fist. Then it
   /// kicks the body upward, with a second, stronger kick after SecondPostPunchUpBoostDelay.
   /// </summary>
   private void OnPunchComplete(Transform pathedObject) {
      _lockedMovementAttacking = false;
      _attacking.Value = false;
      _punchCooldown.reset(CurrentState.PunchCooldown);
      _punchCooldown.start();

      PunchExplosionPrefab.PooledRetain(new Vector2(Fist.transform.position.x, PunchExplosionLocation.position.y));
      CascadingExplosions.Begin(Fist.transform.position);
      OnDisableFist();
      OnEnableLeftArm();
      OnBookNormal();

      // Velocity is set, not added. The deceleration in FixedUpdate then drains it because the
      // locked attack has ended.
      _rigidbody.velocity = Vector2.up * PostPunchUpwardsBoost;
      _postPunchSecondBoostTimer.resetAndStart();
      if (PunchScreenShake > 0) {
         CameraShakeHelpers.ShakeWithImpact(Camera.main, PunchScreenShake);
      }
   }
   private void onSecondUpBoost() {
      _rigidbody.velocity = Vector2.up * SecondPostPunchUpwardsBoost;
   }
   /// <summary>
   /// Ends the approach phase. It triggers the punch animation and sends the body along the upward
   /// path, placed at its current X, with no completion callback.
   /// </summary>
   private void onPunchLerpComplete() {
      _attackLerping = false;
      _anim.SetTrigger(PUNCH_TRIGGER);
      _rigidbody.velocity = Vector2.zero;
      PunchUpwardsPath.transform.SetX(transform.position.x);
      PunchUpwardsPath.RunPaths(null);
      OnBookHigher();
   }
   private void OnPunchDown() {
      _rigidbody.velocity = Vector2.zero;
      // Stops the upward path before the downward one starts at the current X. The downward path's
      // completion finishes the punch.
      PunchUpwardsPath.Halt();
      PunchDownwardsPath.transform.SetX(transform.position.x);
      PunchDownwardsPath.RunPaths(OnPunchComplete);
   }
   /// <summary>
   /// Live balls are counted against MaxEnergyBalls in ChooseAction.
   /// </summary>
   public void OnEnergyBallCreated(GameObject energyBall) {
      _activeEnergyBalls.Add(energyBall);
   }
   public void OnEnergyBallDestroyed(GameObject projectile) {
      _activeEnergyBalls.Remove(projectile);
   }

   private void onStunPathComplete(Transform obj) {
      // The body stops where the book landed and plays the hurt-on-ground animation.
      _rigidbody.velocity = Vector2.zero;
      _anim.Play(BookLandedHurtAnim);
   }

   private void OnStunStars() {
      // Stars are shown only while a stun time remains.
      if (_stunTimer > 0) {
         _hitStunVisualizer.ShowStunStars(_stunTimer);
      }
   }

   private void OnUpdatePunchTarget() {
      // target punch at furthest distance player can move in a direction relative to self
      int dir = Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x - transform.position.x));
      // Aims so the fist, not the body, ends on the player. For example, with the boss at 0, the
      // player at 10 and the fist's local X at 3, dir is 1 and the target is 7. Facing right puts
      // the fist at 10. Mathf.Sign gives 1 at zero distance.
      _attackTargetX = PlayerReference.Transform.position.x + (dir * -Fist.transform.localPosition.x);
   }

   private void OnDisableBook() {
      Book.SetActive(false);
   }
   private void OnEnableBook() {
      Book.SetActive(true);
   }
   private void OnLowerBookPos() { 
      // The grounded book is scaled down and moved to the lower marker. OnHigherBookPos restores
      // scale 1 at the higher marker.
      Book.transform.SetScaleXY(BookOnGroundScale);
      Book.transform.SetLocalPosition2D(BookLowerPos.localPosition);
   }
   private void OnHigherBookPos() {
      Book.transform.SetScaleXY(1f);
      Book.transform.SetLocalPosition2D(BookHigherPos.localPosition);
   }
   private void OnSlamGround() {
      for (int i = 0; i < HitGroundSlamFx.Length; i++) {
         HitGroundSlamFx[i].SetActive(true);
      }
   }
   private void OnUpwardBoost() {
      _rigidbody.velocity = Vector2.up * PostHurtUpwardsBoost;
   }
   private void OnEnableFist() {
      Fist.gameObject.SetActive(true);
   }
   private void OnDisableFist() {
      Fist.gameObject.SetActive(false);
   }

   private void OnFistHitbox0() {
      OnFistHitbox(0);
   }
   private void OnFistHitbox1() {
      OnFistHitbox(1);
   }
   private void OnFistHitbox2() {
      OnFistHitbox(2);
   }
   private void OnFistHitbox3() {
      OnFistHitbox(3);
   }
   private void OnFistHitbox4() {
      OnFistHitbox(4);
   }
   private void OnFistHitbox5() {
      OnFistHitbox(5);
   }
   /// <summary>
   /// Shows the fist at frame i's local position and applies that frame's hitbox data. i must be
   /// below the number of FistHitboxes children.
   /// </summary>
   private void OnFistHitbox(int i) {
      OnEnableFist();
      Fist.transform.SetLocalPosition2D(_fistFrames[i].transform.localPosition);
      Fist.ApplyHitboxData(_fistFrames[i].Data);
   }

   private void OnEnableLeftArm() {
      for (int i = 0; i < Arms.Length; i++) {
         Arms[i].SetActive(true);
      }
   }
   private void OnDisableLeftArm() {
      for (int i = 0; i < Arms.Length; i++) {
         Arms[i].SetActive(false);
      }
   }
   /// <summary>
   /// Turns off both body colliders and moves the shoulders by the bounce offsets.
   /// OnRaiseBodyColliders reverses both steps.
   /// </summary>
   private void OnLowerBodyColliders() {
      PhysicalCollider.enabled = false;
      TriggerCollider.enabled = false;

      Shoulders.transform.SetLocalPosition2D(ColliderXOffsetOnBounce, ColliderYOffsetOnBounce);
   }
   private void OnRaiseBodyColliders() {
      PhysicalCollider.enabled = true;
      TriggerCollider.enabled = true;
      Shoulders.transform.SetLocalPosition2D(0, 0);
   }
   /// <summary>
   /// The book's height is relative to its local Y captured in Awake: raised by
   /// BookYOffsetDuringPunch here, and restored in OnBookNormal.
   /// </summary>
   private void OnBookHigher() {
      Book.transform.SetScaleXY(1f);
      Book.transform.SetLocalY(_defaultBookYOffset + BookYOffsetDuringPunch);
   }
   private void OnBookNormal() {
      Book.transform.SetScaleXY(1f);
      Book.transform.SetLocalY(_defaultBookYOffset);
   }

   public override bool CanBeAttackedByTarget(GameObject target, float invincibility) {
      // Damage gets through only while stunned or during the post-hurt movement lock.
      return base.CanBeAttackedByTarget(target, invincibility) && (_npcid.state == State.stun || _postHurtMovementLockTimer.IsRunning);
   }
   public override bool CanBeHitByPip(GameObject target) {
      // Pip hits are refused during a stun, so a stun cannot be restarted while it is running.
      return base.CanBeHitByPip(target) && _npcid.state != State.stun;
   }
   public override void HitByPip(GameObject target) {
      base.HitByPip(target);
      // Clears any attack first. Because resetState re-enables the book, it must be hidden
      // afterward. The book stun path is placed at the body's X and facing, and its completion
      // plays the landed animation.
      if (!Invulnerable) {
         resetState();
         OnDisableBook();
         OnDisableLeftArm();
         _rigidbody.velocity = Vector2.zero;
         _hurt.Value = true;
         _stunTimer = HurtThresholdStunTime;
         BookStunnedPath.transform.SetX(transform.position.x);
         BookStunnedPath.transform.SetScaleX(transform.lossyScale.x);
         BookStunnedPath.RunPaths(onStunPathComplete);
         _hitStunVisualizer.CancelStunStars();
      }
   }
   
   private VorgaActionState CurrentState => ActionStates[CurrentActionState];

   /// <summary>
   /// Returns every attack-related part to idle: colliders raised, arms and book shown at normal
   /// height, fist hidden. It also clears the flags, pauses the pending timers, and halts the
   /// lerper and all three paths.
   /// </summary>
   private void resetState() {
      OnRaiseBodyColliders();
      OnEnableLeftArm();
      OnBookNormal();

      _hurt.Value = false;
      _attacking.Value = false;

      if (_preSummonTimer != null) {
         _preSummonTimer.Paused = true;
      }
      _lerper.Halt();
      _lockedMovementAttacking = false;
      _postHurtMovementLockTimer.Paused = true;
      _attackLerping = false;
      _postPunchSecondBoostTimer.Paused = true;

      PunchUpwardsPath.Halt();
      PunchDownwardsPath.Halt();
      BookStunnedPath.Halt();
      OnEnableBook();
      OnHigherBookPos();
      OnDisableFist();
   }
   private void setActionState(int newState) {
      CurrentActionState = newState;
   }

   private List<GameObject> _activeEnergyBalls;
   private List<GameObject> _spawnedMinions;

   private PositionLerper _lerper;
   private bool _lockedMovementAttacking;
   private bool _attackLerping;
   private float _lockedMovementAttackT;
   private float _lockedMovementAttackSpeed;
   private float _attackTargetX;

   private Timer _postHurtMovementLockTimer;
   private Timer _postPunchSecondBoostTimer;
   private Timer _preSummonTimer;
   private GameObject[] _currentSummons;
   private int _summonCount;
   private HitboxFrameVisualizer[] _fistFrames;

   private const string SUMMON_TRIGGER = "dosummon";
   private const string PUNCH_TRIGGER = "dopunch";
   public void OnProjectileSpawned(GameObject spawned) {
      _spawnedProjectiles.Add(spawned);
   }
   private void onProjectileDestroyed(GameObject destroyed) {
      _spawnedProjectiles.RemoveAll(go => go == null || go == destroyed);
   }
   private void faceTowardPlayer() {
      faceDir(Mathf.RoundToInt(Mathf.Sign(PlayerReference.Transform.position.x - transform.position.x)));
   }
   /// <summary>
   /// Sets the X scale to exactly 1 or -1, replacing any other magnitude.
   /// </summary>
   private void faceDir(int dir) {
      transform.SetScaleX(dir);
   }

   /// <summary>
   /// Last movement action picked, serialized read-only for inspection.
   /// </summary>
   [SerializeField, ReadOnly] private VorgaAction _prevAction;
}
