/*
 * Drives a boss enemy on top of NPCBrain. Awake registers one delegate per ChtalAction for every
 * action state, the public EnterPhase loads a phase's limits and state index, and ChooseAction
 * walks that state's ActionSequence one step at a time, letting a one-shot required action go
 * first. Many actions only start an animation, set ActionDelay and record a choice such as thunder
 * mode, teleport style, bomb or spawner prefab, or bullet height. Animation-event handlers like
 * OnThunderrr, OnTeleport, OnBomb and OnShootSkull then read that choice and do the actual work.
 * FixedUpdate runs the decaying timers, the blinded check, the gale ramp and the proximity
 * teleport, while the CanBeHit overrides block damage above MaxYForDamage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


/**
 * 设计 GeneralChtalBossBrain 类，它继承自 NPCBrain 类，用于控制 Chtal Boss 的 AI 行为
 */
public class GeneralChtalBossBrain : NPCBrain
{
    // 表示雷阵雨应该避开的先前雷电位置的数量。
    public int NumPrevThunderPosToAvoid = 2;

    // 尝试在先前雷电位置之间创建的最小距离。
    public float AttemptDistBetweenThunder = 2f;

    // 雷电位置之间的绝对最小距离。
    public float MinDistBetweenThunder = 1f;

    // 雷电风暴与玩家之间允许的最大距离。
    public float LightningStormMaxDistFromHero = 5f;

    // 在雷电风暴过程中播放的动画名称。
    public string ThunderStormAnimName = "chtal_castthunder_anim";

    // 当 Boss 被击倒时，控制器将在此秒数内逐渐恢复动作。
    public float KnockdownStunDuration = 4f;

    // Boss 突破此门槛才能受到伤害。
    public int MaxYForDamage = 20;

    // Boss 在战斗中应该遵循的行为。
    public enum ChtalAction
    {
        /// <summary>
        /// Each value doubles as the action id passed to AddAction and stored in _actionChoice, and
        /// 0 means no action. Unity stores serialized enum fields by their integer value, so
        /// renumbering these changes what existing inspector data selects.
        /// </summary>
        EMPTY = 0,
        skullshothigh = 1,
        skullshotlow = 2,
        wait = 3,
        randomherothunder = 4,
        randomthunder = 5,
        summonblob = 6,
        summonwolf = 7,
        summonfrog = 8,
        randomskullshot = 9,
        ready_summon = 10,
        summonblob2 = 11,
        general_summon = 12,
        gale_force = 13,
        next_sequence = 14,
        thunderline = 15,
        singlethunderhero = 16,
        castshield = 17,
        teleportcenter = 18,
        megathunder = 19,
        ToggleBossFocus = 20,
        IceBomb = 21,
        FireBomb = 22,
        TeleportOffScreen = 23,
        TeleportStandard = 24,
        ThunderStormAroundHero = 25,
        SpawnIceSpawner = 26,
        SpawnFireSpawner = 27,
        SummonBlobBoss = 28
    }

    // 暴露给 Unity 编辑器的序列化类，用于在特定阶段定义 ChtalBoss 的行为。
    [System.Serializable]
    public class ChtalBossPhase
    {
        /// <summary>
        /// EnterPhase copies all of these fields. If this is EMPTY, DelayForRequiredAction is
        /// ignored and the phase starts with a one-second ActionDelay.
        /// </summary>
        public ChtalAction ActionOnPhaseStart;
        public float InitialInvincibility;
        /// <summary>
        /// Index into ActionStates that becomes CurrentActionState. GetCurrentState indexes the
        /// array with it unchecked, so it must be within the array's range.
        /// </summary>
        public int ActionState;
        public float DelayForRequiredAction;
        public int MonsterLimit;
        /// <summary>
        /// This is a starting count, not a cap. summonWolvesAction summons only while the count is
        /// below 2, so a value of 1 allows one more wolf summon and a value of 2 allows none.
        /// </summary>
        public int WolfLimit;
        /// <summary>
        /// Monsters per portal for wolf and frog summons.
        /// </summary>
        public int NumberSpecialMonsterToSummon;
        public bool ReadyToSummon;
        public bool CheckIfPlayerClose;
    }

    // 暴露给 Unity 编辑器的序列化类，用于定义 Boss 在特定动作状态期间采取的行为。
    [System.Serializable]
    public class ChtalActionState
    {
        /// <summary>
        /// Every ChtalAction value may appear in ActionSequence, because Awake's map has a key for
        /// every enum member.
        /// </summary>
        public string Name;
        public bool CanBeKnockedDown;
        /// <summary>
        /// ChooseAction advances one entry per choice. After the last entry it spends one choice
        /// with no action before it starts again at index 0.
        /// </summary>
        public ChtalAction[] ActionSequence;
    }

    // 决定 Boss 雷电攻击模式的枚举。
    public enum ThunderMode
    {
        /// <summary>
        /// Set by the thunder cast actions and read later by OnThunderrr when the cast animation
        /// fires its event, so the mode in force is the one from the most recent cast.
        /// </summary>
        BetweenHeroAndChtal,
        ThreeRandom,
        QuadStrike,
        AroundHero
    }

    // 暴露给 Unity 编辑器的序列化类。
    [System.Serializable]
    public class GameObjectEvent : UnityEvent<GameObject> { }

    // 决定 Boss 传送目的地的枚举。
    public enum TeleportStyle
    {
        /// <summary>
        /// Recorded by the teleport actions and read by OnTeleport. HandleAttacked and FixedUpdate
        /// can start the vanish animation without setting a style, and OnTeleport then reuses the
        /// last style recorded.
        /// </summary>
        Standard,
        OffScreen,
        Center
    }

    // 用于确定当前是否可以施放雷电的委托。
    public delegate bool ThunderOkCheckDelegate();

    /// <summary>
    /// Set only by the OnShield animation event and cleared by OnShieldOFF. While it is true,
    /// activateShieldAction does not recast the shield.
    /// </summary>
    public bool shield_ON;

    // 定义雷电可以落下的范围。
    public PlatformRange LightningSpawnRange;
    public projectile skull_projectile;
    /// <summary>
    /// Only the x coordinate of this object is used for skull spawns. The height comes from the
    /// boss's own y plus ypos_bullet.
    /// </summary>
    public GameObject xpos_skullprojectile;
    public GameObject teleport_posLeft;
    public GameObject teleport_posRight;
    public GameObject teleport_posCenter;
    public GameObject teleport_posOffScreen;
    public GameObject galesound;
    public GameObject gale_bg;
    public GameObject gale_obj;
    public GameObject Chtal_shield;
    public GameObject portal;
    public GameObject blobsummon_ref;
    public GameObject wolfsummon_ref;
    public GameObject floatersummon_ref;
    public GameObject frogsummon_ref;
    public GameObject armorgrub_ref;
    public GameObject thunder;
    public GameObject BlobBoss;
    /// <summary>
    /// A side's has_monsters flag blocks new portals on that side in OnSummonBlob and
    /// generalSummonAction.
    /// </summary>
    public monster_check monsterchecker_left;
    public monster_check monsterchecker_right;
    public AuraDebuffEffect AuraDebuffFx; // 当 Chtal 陷入致盲时附加到 Chtal 上的效果。
    /// <summary>
    /// On leaving the knockdown path, x becomes horizontal speed opposite to _moveForward.dir and y
    /// becomes vertical speed.
    /// </summary>
    public Vector2 KnockdownStrength;

    // 用于抛出炸弹的冰和火炸弹预制体
    public Rigidbody2D IceBombPrefab, FireBombPrefab;

    // 炸弹发射位置（x 随朝向翻转）。
    public Transform BombLaunchPosition;

    // 投掷炸弹时应用的速度。
    public Vector2 BombLaunchVelocity;

    // 投掷炸弹时播放的动画名称。
    public string BombAnimName;

    // 冰/火生成器的预制体。
    public GameObject FireSpawnerPrefab, IceSpawnerPrefab;

    // Boss 被击倒时沿其移动的路径。
    public PathController KnockedDownPath;
    public GameObject GroundCheck; // 击倒时禁用地面检查，允许 Boss 穿过地面。
    public string SpawnerAnimName;
    public string KnockdownHurtAnimName; // 被击倒时播放的动画
    public string KnockdownTeleAnimName; // 击倒状态结束时播放的动画
    public string SummonBlobBossAnimName;
    public AudioClip SoundBlinded;
    public AudioClip sound_cast1;
    public AudioClip sound_cast2;
    public AudioClip sound_wounded;

    // 执行组动作的状态列表。
    public ChtalActionState[] ActionStates;

    // 切换 Boss 焦点时触发的事件。
    public UnityEvent OnToggleBossFocus;

    // 生成冰/火预制体的回调
    public GameObjectEvent OnSpawnSpawner;
    public UnityEvent OnDeath;
    /// <summary>
    /// When null, ChooseAction does no thunder check. When set, it is consulted only for
    /// ThunderStormAroundHero, singlethunderhero and randomthunder.
    /// </summary>
    public ThunderOkCheckDelegate ThunderOkCheckCallback;

    // 动画器中表示 Boss 是否被致盲的参数。
    private const string BLINDED_PARAM = "blinded";

    // 当 Pip 为光亲和力且接触 Boss 时，该值为真。
    private bool _blinded;

    // 定时器，用于控制动作之间产生的动作延迟。
    private float _sequenceCooldown;

    // 受伤冷却定时器。
    private float _woundCooldown;

    // 用于防止 Boss 被攻击并“打断”特定动作的定时器。
    private float _uninterruptable;

    // 计算光致盲持续时间的定时器。
    private float blinded_timer;

    // 场上允许的小兵数量上限。
    private int _monsterLimit;

    // 已召唤狼的次数，达到 2 后不再召唤狼。
    private int _wolfLimit;
    /// <summary>
    /// Copied from the phase and used as the monster_amount for each wolf or frog portal.
    /// </summary>
    private int _numSpecialMonsterToSpawn;

    // 当前在战斗中活跃的小兵数量。
    private int _minionCount;

    // Boss 当前是否可以召唤小兵。
    private bool _readyToSummon;
    /// <summary>
    /// Gale progress. It rises while the gale object is active, shapes the wind force in
    /// FixedUpdate and ends the gale past 105, and deactivateWind resets it to 0.
    /// </summary>
    private float gale_degrade;
    /// <summary>
    /// Vertical offset from the boss for the next skull, written by the shot actions before the
    /// animation event OnShootSkull reads it.
    /// </summary>
    private float ypos_bullet;
    /// <summary>
    /// Grows at 5 per second while the player stays within 4 units horizontally and proximity
    /// checks are on, and drops to 0 otherwise.
    /// </summary>
    private float hero_is_close;
    private AudioSource _audioSource;
    private Animator _galeBgAnimator;
    private wind _galeWind;
    private ThunderMode _thunderMode;
    /// <summary>
    /// Most recent strike first, trimmed to NumPrevThunderPosToAvoid entries by nextThunderPos.
    /// QuadStrike positions are never added.
    /// </summary>
    private List<float> _previousThunderPos;

    // Boss 召唤出的小兵列表。
    private List<GameObject> _spawnedMinions;

    // 当前要投掷的炸弹预制体。
    private Rigidbody2D _currentBombPrefab;
    /// <summary>
    /// True from OnKnockDown until ResetStun. It suppresses the stun push and the teleport-on-hit
    /// reaction, and it blocks CanKnockdown.
    /// </summary>
    private bool _knockedDown;
    private TeleportStyle _teleStyle;

    // 下一次要生成的生成器预制体。
    private GameObject _spawnerPrefabToSpawn;

    // 下一次必须执行的动作。
    private int _requiredAction;
    /// <summary>
    /// Set when a teleport starts and cleared by OnTeleport, stun and each ChooseAction pass past
    /// the cooldown. While true, CanKnockdown returns false.
    /// </summary>
    private bool _teleporting;
    private bool _checkIfPlayerClose;
    /// <summary>
    /// NPCID that CanBeHitByTrap refuses as a damage source.
    /// </summary>
    private const string LIGHTNING_ID = "thunderspell";

    // 当前行动序列中的步骤。
    private int current_sequence_step = -1;

    // 重写 NPCBrain 类的 Awake 方法，以初始化组件引用、动作映射，并监听小怪死亡事件。
    protected override void Awake()
    {
        base.Awake();

        // Components are fetched once here, so gale_bg and gale_obj must already be assigned when
        // Awake runs.
        _audioSource = gameObject.GetComponent<AudioSource>();
        _galeBgAnimator = gale_bg.GetComponent<Animator>();
        _galeWind = gale_obj.GetComponent<wind>();
        // Has a key for every ChtalAction member, so the lookup below cannot miss for a declared
        // value. EMPTY and megathunder map to null, which registers no delegate of their own.
        var action_map = new Dictionary<ChtalAction, DoActionDelegate>
        {
            {ChtalAction.EMPTY, null},
            {ChtalAction.skullshothigh, highSkullShotAction},
            {ChtalAction.skullshotlow, lowSkullShotAction},
            {ChtalAction.wait, waitAction},
            {ChtalAction.randomherothunder, randomHeroThunderAction},
            {ChtalAction.randomthunder, randomThunderAction},
            {ChtalAction.summonblob, summonBlobsLeftAndRightAction},
            {ChtalAction.summonwolf, summonWolvesAction},
            {ChtalAction.summonfrog, summonFrogAction},
            {ChtalAction.randomskullshot, randomSkullShotAction},
            {ChtalAction.ready_summon, readyToSummonAction},
            {ChtalAction.summonblob2, summonBlob2},
            {ChtalAction.general_summon, generalSummonAction},
            {ChtalAction.gale_force, galeForceAction},
            {ChtalAction.next_sequence, nextSequenceAction},
            {ChtalAction.thunderline, thunderlineAction},
            {ChtalAction.singlethunderhero, singleThunderHeroAction},
            {ChtalAction.castshield, activateShieldAction},
            {ChtalAction.teleportcenter, teleportCenterAction},
            {ChtalAction.megathunder, null},
            {ChtalAction.ToggleBossFocus, toggleBossFocusAction},
            {ChtalAction.IceBomb, iceBombAction},
            {ChtalAction.FireBomb, fireBombAction},
            {ChtalAction.TeleportOffScreen, teleportOffScreenAction},
            {ChtalAction.TeleportStandard, teleportStandardAction},
            {ChtalAction.ThunderStormAroundHero, thunderStormAction},
            {ChtalAction.SpawnIceSpawner, spawnIceSpawnerAction},
            {ChtalAction.SpawnFireSpawner, spawnFireSpawnerAction},
            {ChtalAction.SummonBlobBoss, summonBlobBossAction},
        };

        for (var i = 0; i < ActionStates.Length; i++)
        {
            var state = ActionStates[i];
            // These three are registered in every state whether or not its sequence lists them.
            // ChooseAction accepts a required action only if hasActionInState finds it, so these
            // three can serve as a phase-start action for any state.
            AddAction(summonBlobBossAction, i, (int)ChtalAction.SummonBlobBoss);
            AddAction(teleportOffScreenAction, i, (int)ChtalAction.TeleportOffScreen);
            AddAction(teleportStandardAction, i, (int)ChtalAction.TeleportStandard);

            for (int j = 0; j < state.ActionSequence.Length; ++j)
            {
                var action = state.ActionSequence[j];
                // A value listed several times in a sequence calls AddAction once per occurrence.
                AddAction(action_map[action], i, (int)action);
            }
        }

        // OnMinionDeath runs for every monsterkill event, and each one lowers _minionCount by one.
        GlobalEvents.Listen("monsterkill", this, OnMinionDeath);
    }

    // 重写 NPCBrain 类的 Start 方法，初始化之前的雷电位置列表和小兵列表。
    protected override void Start()
    {
        base.Start();
        // The capacity is one above the cap because nextThunderPos inserts a new position before
        // trimming the list back to NumPrevThunderPosToAvoid.
        _previousThunderPos = new List<float>(NumPrevThunderPosToAvoid + 1);
        _spawnedMinions = new List<GameObject>();
    }

    // 重写 NPCBrain 类的 BecomeAware 和 BecomeUnaware 方法，以确保 Boss 始终意识到玩家的存在。
    protected override void BecomeAware()
    { }

    protected override void BecomeUnaware()
    { }

    // 切换到指定阶段的行动状态并设置相关参数，包括停止击倒路径、重置晕眩等。
    public void EnterPhase(ChtalBossPhase phase)
    {
        // The fields below are taken from the phase before the knockdown and stun cleanup.
        // ActionDelay is written last so that the phase's delay replaces the 10 seconds ResetStun
        // sets for a knocked-down boss.
        _invincibility = phase.InitialInvincibility;
        CurrentActionState = phase.ActionState;
        // -1 makes the next ChooseAction start the new state's sequence at index 0.
        current_sequence_step = -1;
        // This decays at 5 per second, so 0.5 holds ChooseAction off for about 0.1 s.
        _sequenceCooldown = 0.5f;

        _monsterLimit = phase.MonsterLimit;
        _wolfLimit = phase.WolfLimit;
        _numSpecialMonsterToSpawn = phase.NumberSpecialMonsterToSummon;
        _readyToSummon = phase.ReadyToSummon;
        _checkIfPlayerClose = phase.CheckIfPlayerClose;

        // A knockdown can be interrupted mid-path. This restores the ground check and dynamic
        // physics that OnKnockDown switched off, because onKnockdownPathDone will not run after
        // Halt.
        if (KnockedDownPath != null && KnockedDownPath.IsRunning)
        {
            KnockedDownPath.Halt();
            GroundCheck.SetActive(true);
            _moveForward.rigi.isKinematic = false;
            _moveForward.rigi.velocity = Vector2.zero;
        }

        if (_stunTimer > 0)
        {
            _stunTimer = 0;
            ResetStun();
        }

        // When the phase has no start action, _requiredAction keeps whatever value it already had.
        if (phase.ActionOnPhaseStart != ChtalAction.EMPTY)
        {
            _requiredAction = (int)phase.ActionOnPhaseStart;
            ActionDelay = phase.DelayForRequiredAction;
        }
        else
        {
            ActionDelay = 1f;
        }
    }

    protected override void FixedUpdate()
    {
        // _blinded is recomputed after base.FixedUpdate further down, so the animator sees the
        // value from the previous physics step.
        _anim.SetBool(BLINDED_PARAM, _blinded);

        if (_sequenceCooldown > 0)
        {
            // The timers below decay at a fixed rate per second: _sequenceCooldown at 5, the other
            // two at 50. For example, _uninterruptable = 12 lasts 12/50 = 0.24 s.
            _sequenceCooldown -= 5f * Time.fixedDeltaTime;
        }

        if (_woundCooldown > 0)
        {
            _woundCooldown -= 50f * Time.fixedDeltaTime;
        }

        if (_uninterruptable > 0)
        {
            _uninterruptable -= 50f * Time.fixedDeltaTime;
        }

        // blinded_timer grows at 50 per second and hero_is_close at 5 per second. The boss
        // teleports away when it has been blinded for more than about one second and the player
        // has stayed close for 0.6 s, or when the player has stayed close for 0.8 s, provided it
        // is not stunned. The call repeats every step while the condition holds.
        if (blinded_timer > 50f && hero_is_close > 3f && _stunTimer <= 0 || hero_is_close > 4f && _stunTimer <= 0)
        {
            teleportStandardAction();
        }

        base.FixedUpdate();

        // Blinded means Pip's current aura has Light affinity and something on the given layer
        // mask overlaps a 0.1-radius circle at the boss's position.
        _blinded = PlayerReference.PipScript.CurrentAura.Affinity == NPCID.Affinity.Light &&
            Physics2D.OverlapCircle(transform.position, 0.1f, 524288);

        // Being blinded cancels an active gale at once.
        if (_blinded && gale_obj.gameObject.activeInHierarchy)
        {
            deactivateWind();
            _galeBgAnimator.Play("gale_bg_FX_fadeout");
        }

        // The blinded animation starts only once per blinding. It needs the boss to be grounded,
        // in the normal state and not uninterruptable, and none of the three blinded states may
        // already be playing.
        if (_uninterruptable <= 0 && _moveForward.grounded && _npcid.state == State.normal && _blinded && !_anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_blinded_anim") && !_anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_blindedloop_anim") && !_anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_blind_recover_anim"))
        {
            _anim.Play("chtal_blinded_anim");
            _audioSource.pitch = UnityEngine.Random.Range(BURN_INTERVAL, 1.2f);
            _audioSource.PlayOneShot(SoundBlinded, UnityEngine.Random.Range(0.9f, 1f) * AudioSfxController.GetSfxVolume());
            OnShieldOFF();
        }

        // These branches run every step while the named state is current. They overwrite
        // ActionDelay and _uninterruptable, so during the vanish animation the larger values set
        // by teleportActionHelper or HandleAttacked are held at 5.
        if (_anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_blind_recover_anim"))
        {
            ActionDelay = 1f;
        }
        else if (_anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_teleport_disappears_anim"))
        {
            ActionDelay = 5f;
            _uninterruptable = 5f;
        }
        else if (_anim.GetCurrentAnimatorStateInfo(0).IsName("chtal_teleport_appears_anim"))
        {
            ActionDelay = 2f;
            _uninterruptable = 2f;
        }

        if (_blinded)
        {
            AuraDebuffFx.ActivateEffect();
            blinded_timer += Time.fixedDeltaTime * 50f;
            // Reassigned every step while blinded, so the boss takes no action until it recovers.
            // After that the recover-animation branch above sets the delay to 1.
            ActionDelay = 15f;
            OnShieldOFF();
        }
        else
        {
            AuraDebuffFx.DeactivateEffect();
            if (blinded_timer > 0)
            {
                blinded_timer -= Time.fixedDeltaTime * 50f;
            }
        }

        if (gale_obj.activeInHierarchy)
        {
            // Ramp example: the value rises at 18 per second, and past 20 it gets an extra 20 per
            // second below. The force tracks 10+g to 11+g (for g=10, 20 to 21) up to 20, and 111−g
            // to 113−g from 21 to 100 (for g=50, 61 to 63). Between 20 and 21 the previous force
            // is kept.
            gale_degrade += 18f * Time.fixedDeltaTime;
            gale_bg.SetActive(true);
            _galeBgAnimator.Play("gale_bg_FX_fadein");

            if (gale_degrade > 5f && gale_degrade < 20f)
            {
                _galeWind.Force.x = Random.Range(10f + gale_degrade, 11f + gale_degrade) * _moveForward.dir;
            }

            if (gale_degrade >= 21f && gale_degrade < 100f)
            {
                _galeWind.Force.x = Random.Range(Mathf.Max(111f - gale_degrade, 0), Mathf.Max(113f - gale_degrade, 0)) * _moveForward.dir;
            }
        }

        if (gale_degrade > 20)
        {
            gale_degrade += 20f * Time.fixedDeltaTime;
        }

        // At about 1.1 s to reach 20 and then 38 per second, the gale ends roughly 3.3 s after
        // OnGaleForce.
        if (gale_degrade > 105f)
        {
            deactivateWind();
            _galeBgAnimator.Play("gale_bg_FX_fadeout");
        }

        // The range is strict, so a player exactly 4 units away does not count as close.
        if (_checkIfPlayerClose && PlayerReference.Transform.position.x < transform.position.x + 4f && PlayerReference.Transform.position.x > transform.position.x - 4f)
        {
            hero_is_close += Time.fixedDeltaTime * 5f;
        }
        else
        {
            hero_is_close = 0f;
        }

        if (_stunTimer > 0 && !_knockedDown)
        {
            // The push scales with the remaining stun. For example, _stunTimer 0.5 with dir 1
            // applies 750 along +x each step, fading as the stun runs out. Knocked-down bosses are
            // moved by the path instead.
            _moveForward.rigi.AddForce(new Vector2(_stunTimer * 1500f * _moveForward.dir, 0));
            _moveForward.speed = 0;
        }
    }

    // 重写 ChooseAction 方法用于根据状态机逻辑选择一个动作，有可能是固定的必须行动（如开场动画）或者从预定义的动作序列中选择一个。
    protected override void ChooseAction()
    {
        // 0 (EMPTY) means nothing is chosen on this call.
        _actionChoice = 0;

        if (_sequenceCooldown > 0)
        {
            return;
        }

        _teleporting = false;

        // The required action is cleared before it is checked, so it is dropped rather than
        // retried when the current state lacks it.
        if (_requiredAction > 0)
        {
            int act = _requiredAction;
            _requiredAction = 0;

            if (hasActionInState(CurrentActionState, act))
            {
                _actionChoice = act;
                return;
            }
        }

        var state = GetCurrentState();
        // Each sequence step, including the empty step at the end of a cycle, holds off the next
        // choice for 0.7/5 = 0.14 s.
        _sequenceCooldown = 0.7f;
        current_sequence_step++;

        // Trace for a sequence of length 3: the step runs 0, 1, 2, then 3 wraps to -1, choosing
        // nothing with a one-second delay, and the next call picks index 0 again.
        if (current_sequence_step >= state.ActionSequence.Length)
        {
            current_sequence_step = -1;
            ActionDelay = 1f;
        }

        if (current_sequence_step >= 0)
        {
            var action = state.ActionSequence[current_sequence_step];
            if (ThunderOkCheckCallback != null)
            {
                if (action == ChtalAction.ThunderStormAroundHero ||
                    action == ChtalAction.singlethunderhero ||
                    action == ChtalAction.randomthunder)
                {
                    // The callback is checked once. If it refuses, exactly one step is skipped and
                    // the following step is used without a further check.
                    if (!ThunderOkCheckCallback())
                    {
                        // 当前不能施放雷电时跳过该动作。
                        current_sequence_step++;

                        if (current_sequence_step >= state.ActionSequence.Length)
                        {
                            current_sequence_step = -1;
                            ActionDelay = 1f;
                            return;
                        }
                        else
                        {
                            action = state.ActionSequence[current_sequence_step];
                        }
                    }
                }
            }

            _actionChoice = (int)action;
        }
    }

    // 重写 ApplyDeath 方法用于处理 Boss 死亡后的操作。
    protected override void ApplyDeath()
    {
        base.ApplyDeath();

        // Standard style means that, if the vanish animation's teleport event fires, OnTeleport
        // moves the boss to the side point away from the player.
        _teleStyle = TeleportStyle.Standard;
        _anim.Play("chtal_teleport_disappears_anim");

        // 销毁所有召唤出的小兵。
        for (int i = 0; i < _spawnedMinions.Count; ++i)
        {
            // Entries are removed on each minion's monsterkill event, so this list holds the
            // minions still alive.
            Destroy(_spawnedMinions[i]);
        }

        gameObject.tag = "Untagged";
        gameObject.layer = 11;

        deactivateWind();

        OnDeath?.Invoke();
    }

    // 重写 ResetStun 方法，结束晕眩时若 Boss 处于被击倒状态，则让其恢复并播放传送动画。
    protected override void ResetStun()
    {
        base.ResetStun();

        if (_knockedDown)
        {
            _knockedDown = false;
            // 50 decays to zero in one second, which keeps hits from interrupting the recovery
            // teleport. The 10-second delay covers the reappearance, and EnterPhase overwrites it
            // when it triggers this reset.
            _uninterruptable = 50f;
            _anim.Play(KnockdownTeleAnimName);
            ActionDelay = 10f;
            AuraDebuffFx.DeactivateEffect();
            _hitStunVisualizer.CancelStunStars();
        }
    }

    // 各种动作的实现，例如射击、投掷炸弹、瞬间传送等。
    private void highSkullShotAction()
    {
        _anim.Play("chtal_cast_projectile_anim");
        _audioSource.pitch = UnityEngine.Random.Range(0.85f, 1.2f);
        _audioSource.PlayOneShot(sound_cast1, UnityEngine.Random.Range(BURN_INTERVAL, 1f) * AudioSfxController.GetSfxVolume());
        ActionDelay = 5f;
        // The shot actions only pick the height and start the animation. The skull itself is
        // created later by OnShootSkull.
        ypos_bullet = 0.36f;
    }

    private void lowSkullShotAction()
    {
        _anim.Play("chtal_cast_projectile_anim");
        _audioSource.pitch = UnityEngine.Random.Range(0.7f, 1.25f);
        _audioSource.PlayOneShot(sound_cast2, UnityEngine.Random.Range(BURN_INTERVAL, 1f) * AudioSfxController.GetSfxVolume());
        ActionDelay = 5f;
        ypos_bullet = -0.56f;
    }

    private void waitAction()
    {
        ActionDelay = 3f;
    }

    private void randomHeroThunderAction()
    {
        _anim.Play("chtal_castthunder_anim");
        _audioSource.pitch = UnityEngine.Random.Range(0.7f, 1.25f);
        _audioSource.PlayOneShot(sound_cast1, UnityEngine.Random.Range(BURN_INTERVAL, 1f) * AudioSfxController.GetSfxVolume());
        _thunderMode = ThunderMode.BetweenHeroAndChtal;
        ActionDelay = 5f;
    }

    private void randomThunderAction()
    {
        _anim.Play("chtal_castthunder_anim");
        _audioSource.pitch = UnityEngine.Random.Range(0.7f, 1.25f);
        _audioSource.PlayOneShot(sound_cast1, UnityEngine.Random.Range(BURN_INTERVAL, 1f) * AudioSfxController.GetSfxVolume());
        _thunderMode = ThunderMode.ThreeRandom;
        ActionDelay = 5f;
    }

    private void summonBlobsLeftAndRightAction()
    {
        // Blob and wolf summons need _readyToSummon, which readyToSummonAction, OnTeleport and the
        // phase set. It is cleared even when nothing is summoned.
        if (_readyToSummon && _minionCount < _monsterLimit)
        {
            OnSummonBlob(1);
        }

        _readyToSummon = false;
        ActionDelay = 2f;
    }

    private void summonWolvesAction()
    {
        // Wolves are gated by _wolfLimit as well as the minion limit, and each successful summon
        // counts once toward the limit of 2.
        if (_readyToSummon && _minionCount < _monsterLimit && _wolfLimit < 2)
        {
            OnSummonWolf(_numSpecialMonsterToSpawn);
            _wolfLimit++;
        }

        _readyToSummon = false;
        ActionDelay = 2.2f;
    }

    private void summonFrogAction()
    {
        // Frogs skip the readiness, minion-limit and wolf-count checks.
        OnSummonFrog(_numSpecialMonsterToSpawn);
        _readyToSummon = false;
        ActionDelay = 2.2f;
    }

    private void randomSkullShotAction()
    {
        // Low and high shots each have a 50% chance.
        if (Random.value < 0.5f)
        {
            lowSkullShotAction();
        }
        else
        {
            highSkullShotAction();
        }
    }

    private void readyToSummonAction()
    {
        _readyToSummon = true;
    }

    private void summonBlob2()
    {
        // Unlike summonBlobsLeftAndRightAction, this does not need _readyToSummon and does not
        // clear it.
        if (_minionCount < _monsterLimit)
        {
            OnSummonBlob2(1);
        }

        ActionDelay = 2f;
    }

    private void generalSummonAction()
    {
        // The limit is checked once for both sides. With a limit of 3 and 2 minions, both portals
        // can still open and the count reaches 4.
        if (_minionCount < _monsterLimit)
        {
            if (!monsterchecker_left.has_monsters)
            {
                OnSummonCheckFixLeft(1);
                ActionDelay = 2f;
            }

            if (!monsterchecker_right.has_monsters)
            {
                OnSummonCheckFixRight(1);
                ActionDelay = 2f;
            }
        }
    }

    private void galeForceAction()
    {
        _anim.Play("chtal_cast_galeforce_anim");
        ActionDelay = 5f;
        _audioSource.pitch = UnityEngine.Random.Range(0.4f, 0.6f);
        _audioSource.PlayOneShot(sound_wounded, UnityEngine.Random.Range(1f, 1.1f) * AudioSfxController.GetSfxVolume());
    }

    private void nextSequenceAction()
    { }

    private void thunderlineAction()
    {
        _anim.Play("chtal_castthunder_short_anim");
        _audioSource.pitch = UnityEngine.Random.Range(0.7f, 1.25f);
        _audioSource.PlayOneShot(sound_cast1, UnityEngine.Random.Range(BURN_INTERVAL, 1f) * AudioSfxController.GetSfxVolume());
        _thunderMode = ThunderMode.QuadStrike;
        ActionDelay = 5f;
    }

    private void singleThunderHeroAction()
    {
        _anim.Play("chtal_castthunder_short_anim");
        _audioSource.pitch = UnityEngine.Random.Range(0.7f, 1.25f);
        _audioSource.PlayOneShot(sound_cast1, UnityEngine.Random.Range(BURN_INTERVAL, 1f) * AudioSfxController.GetSfxVolume());
        _thunderMode = ThunderMode.BetweenHeroAndChtal;
        ActionDelay = 5f;
    }

    private void thunderStormAction()
    {
        _anim.Play(ThunderStormAnimName);
        _audioSource.pitch = UnityEngine.Random.Range(0.7f, 1.25f);
        _audioSource.PlayOneShot(sound_cast1, UnityEngine.Random.Range(BURN_INTERVAL, 1f) * AudioSfxController.GetSfxVolume());
        _thunderMode = ThunderMode.AroundHero;
        ActionDelay = 5f;
    }

    private void activateShieldAction()
    {
        if (!shield_ON)
        {
            // The shield is cast only when the player is at least 7 units away horizontally.
            // Otherwise the action just waits 2 seconds.
            if (!(PlayerReference.Transform.position.x < transform.position.x + 7f && PlayerReference.Transform.position.x > transform.position.x - 7f))
            {
                _anim.Play("chtal_castshield_anim");
                _audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.25f);
                _audioSource.PlayOneShot(sound_cast2, UnityEngine.Random.Range(BURN_INTERVAL, 1f) * AudioSfxController.GetSfxVolume());
            }
        }

        ActionDelay = 2f;
    }

    private void toggleBossFocusAction()
    {
        OnToggleBossFocus?.Invoke();
        // The short delay lets the sequence move on almost at once after the event fires.
        ActionDelay = 0.1f;
    }

    private void iceBombAction()
    {
        _currentBombPrefab = IceBombPrefab;
        bombActionHelper();
    }

    private void fireBombAction()
    {
        _currentBombPrefab = FireBombPrefab;
        bombActionHelper();
    }

    /// <summary>
    /// Both bomb actions record the prefab first because OnBomb, fired later by the animation,
    /// instantiates whatever _currentBombPrefab holds.
    /// </summary>
    private void bombActionHelper()
    {
        faceTowardHero();
        _anim.Play(BombAnimName);
        ActionDelay = 5f;
    }

    /// <summary>
    /// The spawner actions share SpawnerAnimName. The prefab recorded here is what OnSpawner passes
    /// out.
    /// </summary>
    private void spawnIceSpawnerAction()
    {
        faceTowardHero();
        _spawnerPrefabToSpawn = IceSpawnerPrefab;
        _anim.Play(SpawnerAnimName);
        ActionDelay = 5f;
    }

    private void spawnFireSpawnerAction()
    {
        faceTowardHero();
        _spawnerPrefabToSpawn = FireSpawnerPrefab;
        _anim.Play(SpawnerAnimName);
        ActionDelay = 5f;
    }

    private void summonBlobBossAction()
    {
        faceTowardHero();
        _anim.Play(SummonBlobBossAnimName);
        ActionDelay = 5f;
    }

    private void teleportStandardAction()
    {
        _teleStyle = TeleportStyle.Standard;
        teleportActionHelper();
    }

    private void teleportOffScreenAction()
    {
        // Invulnerable stays true until the OnTeleport animation event clears it, which covers the
        // boss while it is gone.
        Invulnerable = true;
        _teleStyle = TeleportStyle.OffScreen;
        teleportActionHelper();
    }

    private void teleportCenterAction()
    {
        _teleStyle = TeleportStyle.Center;
        teleportActionHelper();
    }

    private void teleportActionHelper()
    {
        // The FixedUpdate branch for the vanish state soon replaces these values with 5 for as
        // long as that animation plays.
        _uninterruptable = 12f;
        _teleporting = true;
        _anim.Play("chtal_teleport_disappears_anim");
        ActionDelay = 12f;

        AuraDebuffFx.DeactivateEffect();
    }

    // 动画事件：在投掷炸弹时生成并发射炸弹实例。
    private void OnBomb()
    {
        // Only the local x is mirrored, and the parent's world position is added without its
        // rotation or scale. For example, local (0.5, 1) with dir -1 becomes parent + (-0.5, 1).
        Vector2 spawnPos = BombLaunchPosition.localPosition;
        spawnPos.x *= _moveForward.dir;
        spawnPos += (Vector2)BombLaunchPosition.parent.position;

        Vector2 spawnVel = BombLaunchVelocity;
        spawnVel.x *= _moveForward.dir;

        var bomb = Instantiate(_currentBombPrefab);
        bomb.transform.SetPosition2D(spawnPos);
        bomb.velocity = spawnVel;
    }

    // 记录传送门新生成的小兵。
    private void OnMinionSpawn(GameObject spawned)
    {
        _spawnedMinions.Add(spawned);
    }

    // 小怪死亡时将其从已生成小兵列表中移除并减少计数。
    private void OnMinionDeath(EventNotifier.Event e)
    {
        // Remove does nothing for a monster not in the list, but the count is still decremented.
        _spawnedMinions.Remove(((monsterkill)e).monsterid);
        _minionCount--;
    }

    private void OnStopCollision()
    {
        // Animation events paired with OnEnableCollision. One sets the object's layer to 27 and
        // the other sets it back to 9.
        gameObject.layer = 27;
    }

    private void OnEnableCollision()
    {
        gameObject.layer = 9;
    }

    // 动画事件：根据传送方式将 Boss 移动到目的地。
    private void OnTeleport()
    {
        // Runs mid-animation. It ends invulnerability and any gale, re-arms summoning, and places
        // the boss by the style recorded when the teleport started.
        Invulnerable = false;
        _moveForward.rigi.velocity = Vector2.zero;
        _moveForward.speed = 0f;
        _teleporting = false;
        deactivateWind();

        if (gale_bg.activeInHierarchy)
        {
            _galeBgAnimator.Play("gale_bg_FX_fadeout");
        }

        _readyToSummon = true;

        switch (_teleStyle)
        {
            case TeleportStyle.Standard:
                // A player left of world x 0 sends the boss to the right point. A player at 0 or
                // to the right sends it to the left point.
                transform.position = PlayerReference.Transform.position.x < 0f ? teleport_posRight.transform.position : teleport_posLeft.transform.position;
                break;
            case TeleportStyle.OffScreen:
                transform.position = teleport_posOffScreen.transform.position;
                break;
            case TeleportStyle.Center:
                transform.position = teleport_posCenter.transform.position;
                break;
        }
    }

    private void OnLookAtHero()
    {
        // Zero delay lets ChooseAction pick immediately. _uninterruptable 8 shields the boss from
        // interrupts for 8/50 = 0.16 s.
        ActionDelay = 0f;
        _uninterruptable = 8f;
        faceTowardHero();
    }

    private void faceTowardHero()
    {
        if (PlayerReference.Transform.position.x < gameObject.transform.position.x)
        {
            _moveForward.dir = -1;
        }
        else
        {
            _moveForward.dir = 1;
        }
    }

    private void OnShootSkull()
    {
        projectile skull = Instantiate(skull_projectile, new Vector3(xpos_skullprojectile.transform.position.x, transform.position.y + ypos_bullet, transform.position.z), Quaternion.identity);
        skull.GetComponent<skullprojectile>().chtal_object = gameObject;

        if (_moveForward.dir == 1)
        {
            // dir 1 fires toward -x and any other dir toward +x with the sprite flipped, both at
            // 4.2 units per second.
            skull.GetComponent<Rigidbody2D>().velocity = new Vector2(-4.2f, 0f);
        }
        else
        {
            skull.GetComponent<Rigidbody2D>().velocity = -new Vector2(-4.2f, 0f);
            skull.transform.SetScaleX(-1f);
        }
    }

    // 在左右两侧没有怪物时打开传送门召唤史莱姆。
    private void OnSummonBlob(int i)
    {
        // Each free side gets its own portal with i monsters, so one call can add up to 2·i to
        // _minionCount.
        if (!monsterchecker_left.has_monsters)
        {
            var portal_left = Instantiate(portal, new Vector2(UnityEngine.Random.Range(-8f, -1f), UnityEngine.Random.Range(0.5f, 1.5f)), Quaternion.identity);
            summonSpecificPortal(portal_left, i, blobsummon_ref);
        }
        if (!monsterchecker_right.has_monsters)
        {
            var portal_right = Instantiate(portal, new Vector2(UnityEngine.Random.Range(1f, 8f), UnityEngine.Random.Range(0.5f, 1.5f)), Quaternion.identity);
            summonSpecificPortal(portal_right, i, blobsummon_ref);
        }
    }

    // 在中间区域打开传送门召唤史莱姆。
    private void OnSummonBlob2(int i)
    {
        var portal_left = Instantiate(portal, new Vector2(UnityEngine.Random.Range(-2.5f, 2.5f), UnityEngine.Random.Range(0.5f, 1.5f)), Quaternion.identity);
        summonSpecificPortal(portal_left, i, blobsummon_ref);
    }

    // 设置传送门要召唤的怪物，并记录召唤数量。
    private void summonSpecificPortal(GameObject monsterPortal, int count, GameObject monsterPrefab)
    {
        var summoner = monsterPortal.GetComponent<monsterportal>();
        // Minions are counted when the portal is set up, not when they appear. OnMinionSpawn later
        // only adds them to the list.
        summoner.OnSpawnCallback += OnMinionSpawn;
        summoner.monster_type = monsterPrefab;
        summoner.monster_amount = count;
        _minionCount += count;
    }

    // 在 Boss 左侧随机位置打开召唤浮游怪的传送门。
    private void OnSummonCheckFixLeft(int i)
    {
        var portal_left = Instantiate(portal, new Vector2(UnityEngine.Random.Range(-8f, -3f), UnityEngine.Random.Range(0.5f, 1.5f)), Quaternion.identity);
        summonFromRandomPortal(portal_left, i);
    }

    // 在 Boss 右侧随机位置打开召唤浮游怪的传送门。
    private void OnSummonCheckFixRight(int i)
    {
        var portal_right = Instantiate(portal, new Vector2(UnityEngine.Random.Range(3f, 8f), UnityEngine.Random.Range(0.5f, 1.5f)), Quaternion.identity);
        summonFromRandomPortal(portal_right, i);
    }

    // 设置传送门召唤浮游怪，并记录召唤数量。
    private void summonFromRandomPortal(GameObject monsterPortal, int count)
    {
        var monsterportal = monsterPortal.GetComponent<monsterportal>();
        monsterportal.OnSpawnCallback += OnMinionSpawn;
        monsterportal.monster_type = floatersummon_ref;
        monsterportal.monster_amount = count;
        _minionCount += count;
    }

    // 在随机位置打开召唤狼的传送门。
    private void OnSummonWolf(int i)
    {
        var portal_left = Instantiate(portal, new Vector2(UnityEngine.Random.Range(-8.5f, 8.5f), UnityEngine.Random.Range(1f, 2f)), Quaternion.identity);
        summonSpecificPortal(portal_left, i, wolfsummon_ref);
    }

    // 在随机位置打开召唤青蛙的传送门。
    private void OnSummonFrog(int i)
    {
        var portal_left = Instantiate(portal, new Vector2(UnityEngine.Random.Range(-8.5f, 8.5f), UnityEngine.Random.Range(1.2f, 1.3f)), Quaternion.identity);
        summonSpecificPortal(portal_left, i, frogsummon_ref);
    }

    // 动画事件：显示护盾并播放出现动画。
    private void OnShield()
    {
        shield_ON = true;
        Chtal_shield.SetActive(true);
        Chtal_shield.GetComponent<Animator>().Play("chtalshield_appear");
    }

    // 护盾开启时播放消失动画并关闭护盾。
    private void OnShieldOFF()
    {
        if (shield_ON)
        {
            Chtal_shield.GetComponent<Animator>().Play("chtalshield_disappear");
            shield_ON = false;
        }
    }

    // 动画事件：根据当前雷电模式生成雷电，并让其落到地面上。
    private void OnThunderrr()
    {
        switch (_thunderMode)
        {
            case ThunderMode.BetweenHeroAndChtal:
                // A player more than 6 units ahead in the facing direction gets a strike 0.5 to
                // 5.5 units on the boss's side of them. Otherwise the strike lands within 1.5
                // units either side of the player. Random.Range takes its two bounds in either
                // order.
                if (PlayerReference.Transform.position.x > transform.position.x + 6f && _moveForward.dir == 1)
                {
                    var thunder_left = Instantiate(thunder, new Vector2(nextThunderPos(LightningSpawnRange.GetPositionInBounds(PlayerReference.Transform.position.x - 0.5f, 0f), LightningSpawnRange.GetPositionInBounds(PlayerReference.Transform.position.x - 5.5f, 0f)), -1f), Quaternion.identity);
                    // Every strike is dropped onto ground found within 20 units below its spawn
                    // point. If nothing is hit, it stays at the spawn height.
                    var thunderleft_fallraycast = Physics2D.Raycast(thunder_left.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));

                    if (thunderleft_fallraycast.collider != null)
                    {
                        thunder_left.transform.SetY(thunderleft_fallraycast.point.y);
                    }
                }
                else if (PlayerReference.Transform.position.x < transform.position.x - 6f && _moveForward.dir == -1)
                {
                    var thunder_right = Instantiate(thunder, new Vector2(nextThunderPos(LightningSpawnRange.GetPositionInBounds(PlayerReference.Transform.position.x + 0.5f, 0f), LightningSpawnRange.GetPositionInBounds(PlayerReference.Transform.position.x + 5.5f, 0f)), -0.55f), Quaternion.identity);
                    var thunderright_fallraycast = Physics2D.Raycast(thunder_right.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));

                    if (thunderright_fallraycast.collider != null)
                    {
                        thunder_right.transform.SetY(thunderright_fallraycast.point.y);
                    }
                }
                else
                {
                    var thunder_down = Instantiate(thunder, new Vector2(nextThunderPos(LightningSpawnRange.GetPositionInBounds(PlayerReference.Transform.position.x - 1.5f, 0f), LightningSpawnRange.GetPositionInBounds(PlayerReference.Transform.position.x + 1.5f, 0f)), -0.55f), Quaternion.identity);
                    var thunderdown_fallraycast = Physics2D.Raycast(thunder_down.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));

                    if (thunderdown_fallraycast.collider != null)
                    {
                        thunder_down.transform.SetY(thunderdown_fallraycast.point.y);
                    }
                }
                break;
            case ThunderMode.ThreeRandom:
                {
                    // Each event spawns one strike anywhere in the range and still avoids recent
                    // strike positions.
                    var random_thunder = Instantiate(thunder, new Vector2(nextThunderPos(LightningSpawnRange.Min, LightningSpawnRange.Max), -1f), Quaternion.identity);
                    var randomthunder_fallraycast = Physics2D.Raycast(random_thunder.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));

                    if (randomthunder_fallraycast.collider != null)
                    {
                        random_thunder.transform.SetY(randomthunder_fallraycast.point.y);
                    }
                    break;
                }
            case ThunderMode.QuadStrike:
                {
                    // Four fixed lanes: the inner pair sits at x ±1 with no range mapping, the
                    // outer pair at ±5 mapped into LightningSpawnRange. These skip nextThunderPos,
                    // so they neither avoid nor update recent positions.
                    var thunder_leftmost = Instantiate(thunder, new Vector2(LightningSpawnRange.GetPositionInBounds(-5f, 0f), -1f), Quaternion.identity);
                    var thunder_left = Instantiate(thunder, new Vector2(-1f, -1f), Quaternion.identity);
                    var thunder_right = Instantiate(thunder, new Vector2(1f, -1f), Quaternion.identity);
                    var thunder_rightmost = Instantiate(thunder, new Vector2(LightningSpawnRange.GetPositionInBounds(5f, 0f), -1f), Quaternion.identity);
                    var thunderleftmost_fallraycast = Physics2D.Raycast(thunder_leftmost.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
                    var thunderleft_fallraycast = Physics2D.Raycast(thunder_left.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
                    var thunderright_fallraycast = Physics2D.Raycast(thunder_right.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));
                    var thunderrightmost_fallraycast = Physics2D.Raycast(thunder_rightmost.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));

                    if (thunderleftmost_fallraycast.collider != null)
                    {
                        thunder_leftmost.transform.SetY(thunderleftmost_fallraycast.point.y);
                    }

                    if (thunderleft_fallraycast.collider != null)
                    {
                        thunder_left.transform.SetY(thunderleft_fallraycast.point.y);
                    }

                    if (thunderright_fallraycast.collider != null)
                    {
                        thunder_right.transform.SetY(thunderright_fallraycast.point.y);
                    }

                    if (thunderrightmost_fallraycast.collider != null)
                    {
                        thunder_rightmost.transform.SetY(thunderrightmost_fallraycast.point.y);
                    }

                    break;
                }
            case ThunderMode.AroundHero:
                {
                    // The strike lands within LightningStormMaxDistFromHero of the player on
                    // either side, with each bound mapped into LightningSpawnRange.
                    var thunder_around = Instantiate(thunder, new Vector2(nextThunderPos(LightningSpawnRange.GetPositionInBounds(PlayerReference.Transform.position.x - LightningStormMaxDistFromHero, 0f), LightningSpawnRange.GetPositionInBounds(PlayerReference.Transform.position.x + LightningStormMaxDistFromHero, 0f)), -1f), Quaternion.identity);
                    var thunderaround_fallraycast = Physics2D.Raycast(thunder_around.transform.position, Vector2.down, 20f, LayerMask.GetMask("Ground"));

                    if (thunderaround_fallraycast.collider != null)
                    {
                        thunder_around.transform.SetY(thunderaround_fallraycast.point.y);
                    }

                    break;
                }
        }
    }

    // 动画事件：激活史莱姆 Boss。
    private void OnSummonBlobBoss()
    {
        BlobBoss.SetActive(true);
    }

    // 动画事件：通过 OnSpawnSpawner 事件传出要生成的生成器预制体。
    private void OnSpawner()
    {
        OnSpawnSpawner?.Invoke(_spawnerPrefabToSpawn);
    }

    // 在范围内选取一个与之前雷电位置保持距离的位置，并记录下来。
    private float nextThunderPos(float min, float max)
    {
        var pos = 0f;
        var attempts = 0;
        float center, dist;

        do
        {
            // Tries 1–9 need AttemptDistBetweenThunder clearance and tries 10–20 only
            // MinDistBetweenThunder. After 20 tries the last draw is used anyway, so this always
            // returns.
            pos = UnityEngine.Random.Range(min, max);
            attempts++;

            center = pos;
            dist = attempts < 10 ?
                AttemptDistBetweenThunder : MinDistBetweenThunder;
        }
        while (nearToPrevThunder(center, dist) && attempts < 20);

        // Example with previous [3.0, -2.0] and a gap of 2: a draw of 3.5 is rejected and 0.4 is
        // accepted, leaving [0.4, 3.0].
        _previousThunderPos.Insert(0, pos);

        if (_previousThunderPos.Count > NumPrevThunderPosToAvoid)
        {
            _previousThunderPos.RemoveRange(NumPrevThunderPosToAvoid, _previousThunderPos.Count - NumPrevThunderPosToAvoid);
        }

        return pos;
    }

    // 判断位置与之前任一雷电位置的距离是否小于给定距离。
    private bool nearToPrevThunder(float p, float d)
    {
        var i = 0;

        while (i < _previousThunderPos.Count)
        {
            // The test is strict, so a position exactly d away counts as far enough.
            if (Mathf.Abs(p - _previousThunderPos[i]) < d)
            {
                return true;
            }

            i++;
        }

        return false;
    }

    // 关闭狂风及其音效，并重置风力。
    private void deactivateWind()
    {
        gale_obj.gameObject.SetActive(false);
        galesound.gameObject.SetActive(false);
        gale_degrade = 0f;
        // Resetting gale_degrade matters, because FixedUpdate otherwise keeps adding to any value
        // above 20 even after the gale object is off.
        gale_obj.GetComponent<wind>().OnReset();
    }

    #region Boss 击倒与受伤的机制

    // 判断 Boss 当前是否可以被击倒。
    public bool CanKnockdown()
    {
        // All three must hold: not already down, not mid-teleport, and the current state's
        // CanBeKnockedDown flag set.
        return !_knockedDown && !_teleporting && GetCurrentState().CanBeKnockedDown;
    }

    // Boss 被击倒时沿击倒路径移动并进入晕眩。
    public void OnKnockDown()
    {
        _knockedDown = true;
        // The ground check is off and the body kinematic so that the path alone moves the boss
        // through the floor. onKnockdownPathDone and EnterPhase turn both back.
        GroundCheck.SetActive(false);
        _moveForward.grounded = false;
        _anim.SetBool("grounded", false);

        KnockedDownPath.transform.SetPosition2D(transform.position);
        // Mirroring the path by facing sends the knockdown the same way for either side the boss
        // is on.
        KnockedDownPath.transform.SetScaleX(_moveForward.dir);
        KnockedDownPath.RunPaths(onKnockdownPathDone);

        _moveForward.rigi.isKinematic = true;
        _moveForward.rigi.velocity = Vector2.zero;
        _moveForward.speed = 0f;

        // The stun override sets ActionDelay 1 and plays the wounded animation. The hurt animation
        // and 5-second delay set afterwards replace both.
        stun(KnockdownStunDuration, 5f);
        _hitStunVisualizer.ShowStunStars(KnockdownStunDuration);
        _anim.Play(KnockdownHurtAnimName);
        ActionDelay = 5f;
    }

    private void onKnockdownPathDone(Transform pathedObject)
    {
        GroundCheck.SetActive(true);
        _uninterruptable = 0f;
        _moveForward.rigi.isKinematic = false;
        // Example: KnockdownStrength (3, 5) with dir 1 leaves the path at velocity (-3, 5). speed
        // is -3 and the 0.95 deceleration then slows it.
        _moveForward.rigi.velocity = new Vector2(KnockdownStrength.x * -_moveForward.dir, KnockdownStrength.y);
        _moveForward.speed = -KnockdownStrength.x;
        _moveForward.deceleration = 0.95f;
    }

    private void OnGaleForce()
    {
        // Animation event. FixedUpdate drives the gale's force from here and ends it.
        gale_obj.gameObject.SetActive(true);
        galesound.gameObject.SetActive(true);
        gale_degrade = 0f;
    }
    /** @重写 CanBeHitByTrap 方法 */

    public override bool CanBeHitByTrap(GameObject target, float invincibility)
    {
        if (!base.CanBeHitByTrap(target, invincibility))
        {
            return false;
        }

        // Any boss y above MaxYForDamage blocks every damage path overridden here, and y exactly
        // at the threshold is still hittable.
        if (transform.position.y > MaxYForDamage)
        {
            return false;
        }

        NPCID id = target.GetComponent<NPCID>();

        // Sources without an NPCID pass this check.
        return id == null || id.ID != LIGHTNING_ID;
    }

    /** @重写 CanBeHitByPip 方法 */
    public override bool CanBeHitByPip(GameObject target)
    {
        return transform.position.y <= MaxYForDamage &&
            base.CanBeHitByPip(target);
    }
    /** @重写 CanBeHitByThrowable 方法 */

    public override bool CanBeHitByThrowable(Collision2D target, float invincibility)
    {
        return transform.position.y <= MaxYForDamage &&
            base.CanBeHitByThrowable(target, invincibility);
    }

    /** @重写 CanBeAttackedByTarget 方法 */
    public override bool CanBeAttackedByTarget(GameObject target, float invincibility)
    {
        return transform.position.y <= MaxYForDamage &&
            base.CanBeAttackedByTarget(target, invincibility);
    }

    /** @重写 Stun 方法 */
    protected override void stun(float duration, float actionDelay)
    {
        base.stun(duration, actionDelay);

        // Clearing _teleporting lets CanKnockdown succeed while the boss is stunned.
        _teleporting = false;
        _anim.Play("chtal_wounded_anim");
        ActionDelay = 1f;
        OnShieldOFF();
    }
    /** @重写 OnHurtThresholdBroken 方法 */

    protected override void OnHurtThresholdBroken(Collider2D target, HeroAttackInterface heroAttack)
    {
        // While uninterruptable, breaking the hurt threshold has no effect.
        if (_uninterruptable <= 0)
        {
            base.OnHurtThresholdBroken(target, heroAttack);
        }
    }
    /** @重写 HandleAttacked 方法 */

    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.HandleAttacked(target, heroAttack);

        // After base handling, an ordinary hit on a free boss starts the vanish animation at once.
        // The teleport style is left as it was, and FixedUpdate replaces the 30 with 5 once the
        // vanish state is current.
        if (!_knockedDown && _uninterruptable <= 0 && _stunTimer <= 0)
        {
            _uninterruptable = 30f;
            _anim.Play("chtal_teleport_disappears_anim");
            ActionDelay = 12f;
            AuraDebuffFx.DeactivateEffect();
        }
    }
    #endregion

    // 返回当前的行动状态。
    public ChtalActionState GetCurrentState()
    {
        return ActionStates[CurrentActionState];
    }
}
