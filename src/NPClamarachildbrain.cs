/*
 * Drives a burrowing enemy that switches between an UNDERGROUND and an ABOVE_GROUND action set,
 * both registered with AddAction and picked by the base brain. timerappears grows every physics
 * step, and once it reaches time_reappearing it starts the surfacing or burrowing animation. The
 * animation callbacks OnGetsOutground and OnWentUnderground then actually switch
 * CurrentActionState, tag, layer and aura detector. While underground, showtimer toggles whether a
 * moving mound is shown, and dig points can teleport it under the player. Above ground, touching
 * light-affinity NPCs drains life. randomsound is rerolled each step and picks which attack and
 * death sounds play.
 */
using UnityEngine;
public class NPClamarachildbrain : NPCBrain
{

    public float Move_speed_slow = 2f;
    public float Move_speed_medium = 3.5f;
    public float Move_speed_fast = 5f;
    public int time_reappearing=300;

    public AudioClip DigUpSfx;
    public AudioClip DiggingSfx;
    public AudioClip DigOffSfx;
    public AudioClip DeathScream1;
    public AudioClip DeathScream2;
    public AudioClip BeakCloseSfx;
    public AudioClip ReadAttackSfx1;
    public AudioClip ReadAttackSfx2;
    public AudioClip ReadAttackSfx3;

    public FadeEffect EarthParticle;
    public PolygonCollider2D NormalCollider;
    public CapsuleCollider2D AttackCollider;
    public DestroyAtAnim LightDamageParticle;
    public AuraDebuffEffect AuraDebuffFx;
    public GameObject AuraDetector;
    private float _lightDamageCooldown=0;
    private int randomsound=1;
    private float timerappears=0;
    private Timer showtimer;
    private Timer timeruntilnextdig;
    private bool showunderground=false;
    private bool isappearing = false;
    private float diggingsoundelay = -1f;
    float _distanceToPlayer;

    AudioSource _audioSource;

    /// <summary>
    /// Action-state ids used with AddAction; state 0 holds only emptyAction.
    /// </summary>
    const int UNDERGROUND = 1;
    const int ABOVE_GROUND = 2;

    protected override void ChooseAction()
    {

        // The two timer actions set choice 5, so the next choice is forced to 0 without consulting
        // the base brain, as it also is while timerappears is past the threshold.
        if (this._actionChoice == 5 || timerappears > time_reappearing)
        {
            this._actionChoice = 0;
            return;
        }
        base.ChooseAction();
    }
    protected override bool ShouldBeUnaware()
    {
        return false;
    }
    protected override void Awake()
    { base.Awake();

        _audioSource = GetComponent<AudioSource>();
        // When this timer fires, OnShowUnderground flips showunderground and rearms it with a new
        // 0.5–1.1 duration.
        showtimer = new Timer(Random.Range(0.5f,1.1f), true, true, OnShowUnderground);
        timeruntilnextdig = new Timer(1f, false, false, null);
        // Marked complete so the first dig point can be used at once; AdditionalTriggerReactions
        // checks Completed.
        timeruntilnextdig.complete();
        // The integer Range gives 0–199, so instances start their surfacing countdowns at
        // different points.
        timerappears = Random.Range(0, 200);

        AddAction(this.emptyAction, 0);
        AddAction(this.goTowardPlayerAction, UNDERGROUND);
        AddAction(this.slowDownAction, UNDERGROUND);
        AddAction(this.goTowardFuturePlayerAction, UNDERGROUND);
        AddAction(this.goBackAndForthAction, UNDERGROUND);
        AddAction(this.emptyAction, ABOVE_GROUND);
        AddAction(this.attackAction, ABOVE_GROUND);
        AddAction(this.appearTimerIncreaseAction, ABOVE_GROUND);
        AddAction(this.appearTimerDistanceIncreaseAction, ABOVE_GROUND);
    }
    protected override void Start()
    {
        base.Start();

        // The aura detector is active only when the starting state is not underground.
        AuraDetector.SetActive(CurrentActionState != UNDERGROUND);

    }
    protected override void FixedUpdate()
    {
        if (this._npcid.life > 0 && this.CurrentActionState !=  0)
        {
            // Yields 0–11. Only 2, 3 and 6 produce an attack sound, and 1–4 or 8–11 a death
            // scream.
            randomsound = Random.Range(0, 12);

            timeruntilnextdig.update();
            showtimer.update();
            _distanceToPlayer = Vector2.Distance(transform.position, PlayerReference.Transform.position);
            // Above ground, or underground with the player farther than 4.5 and no stun, the timer
            // grows 50 per second. Underground with the player nearer than 4.5 it grows 69 per
            // second. With time_reappearing 300 from 0, that is 6 s or about 4.3 s.
            if (CurrentActionState == ABOVE_GROUND || (_distanceToPlayer > 4.5f&&_npcid.state!=State.stun))
            {
                timerappears += Time.fixedDeltaTime * 50;
            }
            else if (CurrentActionState == UNDERGROUND && _distanceToPlayer < 4.5f)
            {
                timerappears += Time.fixedDeltaTime * 69f;
            }

            if(CurrentActionState==UNDERGROUND)
            { _invincibility = 1;
              _pipRecovery = 0.1f;
            }

            // Get out of ground prep end
            if (timerappears >= time_reappearing && this.CurrentActionState == UNDERGROUND)
            {
                ActionDelay = Random.Range(1.3f, 1.7f);
                isappearing = true;
                timerappears=Random.Range(50,90);
                _moveForward.speed = 0;
                _audioSource.PlayOneShot(DigUpSfx, 0.92f * AudioSfxController.GetSfxVolume());
                _anim.Play("child_appear_anim");
                OnLookAtHero();
            }

            // Get down into ground prep end
            if (timerappears >= time_reappearing && this.CurrentActionState == ABOVE_GROUND && this.ActionDelay <= 1f&&_npcid.state!=State.stun)
            {
                timerappears = Random.Range(0, 140);
                ActionDelay = Random.Range(0.6f, 0.7f);
                _anim.Play("child_disappear_anim");
                showunderground = false;
                showtimer.reset((Random.Range(0.5f, 1.1f)));
            }

            if (_lightDamageCooldown > 0)
                _lightDamageCooldown -= Time.fixedDeltaTime;
        }
        base.FixedUpdate();
        // base.FixedUpdate still runs after death, but the animation and sound handling below does
        // not.
        if (this._npcid.life <= 0)
            return;
        AnimatorStateInfo animstateinfo = _anim.GetCurrentAnimatorStateInfo(0);
        // Shows the mound when moving faster than 0.5 with showunderground set. The else branch
        // hides it when the flag clears while moving, or whenever speed drops to 0.1 or less
        // during the underwalk clip while not appearing, whatever the action state.
        if((_moveForward.speed>0.5f)&& CurrentActionState == UNDERGROUND && showunderground==true && !animstateinfo.IsName("child_underwalk_anim") && !animstateinfo.IsName("child_underappear_anim") && !isappearing)
        {_anim.Play("child_underappear_anim");
        }
        else if (_moveForward.speed > 0.1f && CurrentActionState == UNDERGROUND && showunderground == false && animstateinfo.IsName("child_underwalk_anim") || (_moveForward.speed <= 0.1f && animstateinfo.IsName("child_underwalk_anim") && !isappearing))
        {_anim.Play("child_underdisappear_anim");
        }

        if (animstateinfo.IsName("child_underwalk_anim")||_moveForward.speed>1)
        {if (diggingsoundelay <= -1)
            { diggingsoundelay = Random.Range(0, 1.05f);
              _audioSource.PlayOneShot(DiggingSfx, Random.Range(0.01f*_moveForward.speed, 0.15f*_moveForward.speed) * AudioSfxController.GetSfxVolume());
            }

        }

        // Pitch shifting
        if (!showunderground && CurrentActionState == UNDERGROUND)
        {_audioSource.pitch = 0.16f + Random.Range(0f,0.3f);
        }
        else
        {_audioSource.pitch = 0.86f + Random.Range(0f,0.12f);
        }

        if (diggingsoundelay > -1)
        {diggingsoundelay -= Time.fixedDeltaTime*4;
        }

    }

    #region Movement

    void goTowardPlayerAction()
    {
        float dist = PlayerReference.Transform.position.x - transform.position.x;
        // Within 0.5 units horizontally it keeps its current motion and delay.
        if (Mathf.Abs(dist) > 0.5f)
        {
            this._moveForward.dir = (dist > 0 ? 1 : -1);
            this.ActionDelay = 1.2f + Random.Range(0, 0.4f);
            this._moveForward.speed = Move_speed_slow;
            this._moveForward.deceleration = 1f;
        }
    }

    void slowDownAction()
    {

        this._moveForward.deceleration = 0.85f;
        this.ActionDelay = 0.6f;
        this._actionChoice = 0;

    }

    void goTowardFuturePlayerAction()
    {
        // Aims ahead of the player by their facing direction times BURN_INTERVAL rather than at
        // their current x.
        float dist = PlayerReference.Transform.position.x + PlayerReference.PlayerScript.direction * BURN_INTERVAL - transform.position.x;
        this._moveForward.dir = (dist > 0 ? 1 : -1);
        this.ActionDelay = 1.2f + Random.Range(0, 0.4f);
        this._moveForward.speed = Move_speed_medium;
        this._moveForward.deceleration = 1f;
    }

    void goBackAndForthAction()
    {
        // The integer Range returns 0 or 1, giving a dir of -1 or 1.
        this._moveForward.dir = Random.Range(0, 2) * 2 - 1;
        this._moveForward.speed = Move_speed_fast;
        this.ActionDelay = BURN_INTERVAL + Random.Range(0, 0.4f);
        this._moveForward.deceleration = 0.95f;
        this._actionChoice = 0;
    }

    #endregion
    #region Attack

    void attackAction()
    {if (_distanceToPlayer<3.8f && this._npcid.state != State.stun && timerappears<270 && this.ActionDelay<=0 && Mathf.Abs(transform.position.y - PlayerReference.Transform.position.y) < 0.95f)
        { if ((PlayerReference.Transform.position.x < this.transform.position.x && this._moveForward.dir == -1) || (PlayerReference.Transform.position.x > this.transform.position.x && this._moveForward.dir == 1))
            {ActionDelay = 1.5f;
             timerappears+= 20f;
             if(this._moveForward.dir == 1)
             {_anim.Play("child_attack_anim");
             }
             else
             {_anim.Play("child_attack_opposite_anim");
             }
             OnAttackSound();
            }
        }
    }


    void appearTimerIncreaseAction()
    {timerappears+= 10;
     // Choice 5 makes ChooseAction force choice 0 next.
     this._actionChoice = 5;
    }

    void appearTimerDistanceIncreaseAction()
    {if(_distanceToPlayer>4.5f)
     {timerappears+= 90;
     }
     this._actionChoice = 5;
    }

    #endregion

    protected override bool AdditionalTriggerReactions(GameObject target)
    {
        // Tunnels only when the cooldown is done, it is moving and hidden underground, the player
        // is grounded, and the linked dig point's y plus 0.5 is within 0.35 of the player's y. It
        // then reappears 0.3 above that point and restarts the 1 s cooldown.
        if(timeruntilnextdig.Completed && target.tag == "lamaradigpoint" && _moveForward.speed>0.3f && this.CurrentActionState == UNDERGROUND && showunderground==false && Mathf.Abs((target.GetComponent<monsteraction>().connected_digpoint.transform.position.y+0.5f) - PlayerReference.Transform.position.y)<0.35f && PlayerReference.PlayerScript.grounded)
        {timeruntilnextdig.reset();
         timeruntilnextdig.start();
         transform.position = new Vector2 (target.GetComponent<monsteraction>().connected_digpoint.transform.position.x, target.GetComponent<monsteraction>().connected_digpoint.transform.position.y+0.3f);
        }
        else if(this.CurrentActionState == ABOVE_GROUND && _npcid.life>2)
        {NPCID npc = target.GetComponent<NPCID>();
         if(npc!=null && npc.DamageAffinity == NPCID.Affinity.Light)
         {AuraDebuffFx.ActivateEffect();
          if(_lightDamageCooldown<=0)
          {LightDamageParticle.PooledRetain().transform.SetPosition2D(transform.position.x + UnityEngine.Random.Range(-0.2f,0.2f), transform.position.y - UnityEngine.Random.Range(0,-0.1f));
           _lightDamageCooldown = 0.05f;
           _npcid.life--;
          }
        }
        }

        return base.AdditionalTriggerReactions(target);
    }
    protected override void HandleAttacked(Collider2D target, HeroAttackInterface heroAttack)
    {
        base.HandleAttacked(target, heroAttack);
    }

    public override void HitByThrowable(thrownitem throwable)
    {
        base.HitByThrowable(throwable);
        // Hurt plays only from idle or attack clips, and it swaps back to the normal collider.
        if (_anim.GetCurrentAnimatorStateInfo(0).IsName("child_idle_anim") || _anim.GetCurrentAnimatorStateInfo(0).IsName("child_attack_anim") || _anim.GetCurrentAnimatorStateInfo(0).IsName("child_attack_opposite_anim"))
        {
            _anim.Play("child_hurt_anim");
            NormalCollider.enabled = true;
            AttackCollider.enabled = false;
        }

    }

    protected override void ApplyDeath()
    {
        base.ApplyDeath();
        // randomsound 8–11 plays DeathScream1 and 1–4 plays DeathScream2. Values 0 and 5–7 stay
        // silent.
        if(randomsound>=8)
        {_audioSource.pitch = 1.2f + UnityEngine.Random.Range(0f,0.5f);
         _audioSource.PlayOneShot(DeathScream1, UnityEngine.Random.Range(0.4f,0.55f) * AudioSfxController.GetSfxVolume());
          randomsound=0;
        }
        else if (randomsound > 0 && randomsound < 5)
        {_audioSource.pitch = 1.2f + UnityEngine.Random.Range(0f,0.6f);
         _audioSource.PlayOneShot(DeathScream2, UnityEngine.Random.Range(0.4f,0.55f) * AudioSfxController.GetSfxVolume());
          randomsound=0;
        }
        _anim.Play("child_die_anim");
        // The same tag and layer as OnWentUnderground, with movement and wall sensing switched
        // off.
        gameObject.tag = "Untagged";
        gameObject.layer = 27;
        _moveForward.enabled = false;
        _lookForward.enabled = false;
    }

    #region Animation Functions

    void OnHideSprite()
    {
        _spriteRenderer.enabled = false;
    }
    void OnShowSprite()
    {
        _spriteRenderer.enabled = true;
    }
    /// <summary>
    /// Besides OnEnemyReset, nothing in this class calls this or OnGetsOutground. They are the only
    /// places CurrentActionState changes between the two states.
    /// </summary>
    void OnWentUnderground()
    {
        // Clears any stun on going under.
        _npcid.state = State.normal;
        _stunTimer = 0;
        this.CurrentActionState = UNDERGROUND;
        AuraDebuffFx.DeactivateEffect();
        AuraDetector.SetActive(false);
        gameObject.tag="Untagged";
        _pipRecovery = 0.1f;
        gameObject.layer = 27;
    }
    void OnGetsOutground()
    {
        isappearing = false;
        // Surfaced, it is tagged deadly, moved to layer 9, and the aura detector is enabled.
        gameObject.tag="deadly";
        this.CurrentActionState = ABOVE_GROUND;
        AuraDetector.SetActive(true);
        gameObject.layer = 9;
    }
    void OnLookAtHero()
    {
        float dist = PlayerReference.Transform.position.x - transform.position.x;
        _moveForward.dir = (dist > 0 ? 1 : -1);
    }

    void OnEarthParticle()
    {  float addition=0;
       // Facing right spawns 0–0.5 to the right, facing left 0.5–1.0. The x velocity ranges from 0
       // to 5 against dir.
       if(_moveForward.dir == -1)
       {addition = -0.5f;
       }

       EarthParticle.PooledRetain(new Vector3(transform.position.x + UnityEngine.Random.Range(0f-addition,0.5f-addition), transform.position.y-0.1f),Quaternion.identity).GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(0,_moveForward.dir*-5), UnityEngine.Random.Range(0,5));
    }
    void OnEarthFountain()
    {_audioSource.pitch = 0.56f + UnityEngine.Random.Range(0f,0.03f);
     // Both ends of the Range are equal, so the volume is fixed at 0.15 times the sfx volume.
     _audioSource.PlayOneShot(DigOffSfx, UnityEngine.Random.Range(0.15f,0.15f) * AudioSfxController.GetSfxVolume());
     spawnFountainParticles(-0.28f, 0.28f, -3, 3, 2, 12, 3);
    }
    void OnEarthFountainBIG()
    {_audioSource.pitch = 0.96f + UnityEngine.Random.Range(0f,0.03f);
     _audioSource.PlayOneShot(DigOffSfx, UnityEngine.Random.Range(0.85f,0.85f) * AudioSfxController.GetSfxVolume());
     spawnFountainParticles(-0.2f, 0.2f, -4, 4, 4, 15, 6);
    }

    void spawnFountainParticles(float minPos, float maxPos, float vxMin, float vxMax, float vyMin, float vyMax, int count)
    {
        for (int i = 0; i < count; i++)
        {var particle = EarthParticle.PooledRetain(new Vector3(transform.position.x + UnityEngine.Random.Range(minPos,maxPos), transform.position.y-0.1f),Quaternion.identity);
         // The integer Range gives 45–134 degrees, so sin stays above about 0.7 and the particles
         // fan upward, split left and right.
         var rad = UnityEngine.Random.Range(45,135)/180f*Mathf.PI;
         particle.GetComponent<Rigidbody2D>().velocity = new Vector3((Random.Range(vxMin,vxMax)*Mathf.Cos(rad)), (Random.Range(vyMin,vyMax)*Mathf.Sin(rad)));
        }
    }


    void OnBeakCloseSound()
    {_audioSource.pitch = 1.03f + UnityEngine.Random.Range(0f,0.2f);
    _audioSource.PlayOneShot(BeakCloseSfx, UnityEngine.Random.Range(0.7f,0.88f) * AudioSfxController.GetSfxVolume());
    }
    void OnAttackSound()
    {if(_npcid.life<=0)
     {return;}
     // Only 2, 3 and 6 of the 0–11 range play, about one attack in four. Playing resets
     // randomsound to 0.
     switch(randomsound)
     {case 2:
         _audioSource.pitch = 0.6f + UnityEngine.Random.Range(0f,0.39f);
         _audioSource.PlayOneShot(ReadAttackSfx2, UnityEngine.Random.Range(0.45f,0.6f) * AudioSfxController.GetSfxVolume());
         randomsound=0;
         break;
      case 3:
         _audioSource.pitch = 0.56f + UnityEngine.Random.Range(0f,0.33f);
         _audioSource.PlayOneShot(ReadAttackSfx3, UnityEngine.Random.Range(0.3f,0.45f) * AudioSfxController.GetSfxVolume());
         randomsound=0;
         break;
      case 6:
         _audioSource.pitch = 0.46f + UnityEngine.Random.Range(0f,0.33f);
         _audioSource.PlayOneShot(ReadAttackSfx1, UnityEngine.Random.Range(0.45f,0.7f) * AudioSfxController.GetSfxVolume());
         randomsound=0;
         break;
      default:
         break;

     }
    }

    #endregion


    #region Overrides

    void OnShowUnderground()
    {showtimer.reset((Random.Range(0.5f,1.1f)));
     // Rearms with a fresh random duration, then toggles visibility.
     showunderground=!showunderground;
    }

    protected override void OnEnemyReset(EventNotifier.Event e)
    {
        // Clears visibility, then reapplies the current state's side effects after the base reset.
        // Any state other than ABOVE_GROUND, including 0, ends up underground.
        showunderground = false;
        isappearing=false;
        showtimer.reset();
        showtimer.start();
        AuraDebuffFx.DeactivateEffect();
        base.OnEnemyReset(e);
        switch (this.CurrentActionState)
        {
            case UNDERGROUND:
                OnWentUnderground();
                break;
            case ABOVE_GROUND:
                OnGetsOutground();
                break;
            default: OnWentUnderground();
                break;
        }
    }

    protected override void OnHitByShockwave(int damage)
    {
        // Shockwaves affect it only while above ground.
        if (this.CurrentActionState == ABOVE_GROUND)
            base.OnHitByShockwave(damage);
    }

    #endregion

}
