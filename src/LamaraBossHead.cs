/*
 * Drives a boss head through scripted sequences of timed steps, advanced from FixedUpdate; each
 * step waits its delay, then runs an optional path and an optional further action. Contact with a
 * light-affinity NPC freezes the head: its tags become frozen, a platform collider turns on and
 * the current path pauses. While frozen, step advancing and water splashes stop until the frozen
 * timer ends. A skip timer started with each sequence jumps ahead to the second-to-last step, and
 * a finished invincibility charge does the same at once while ignoring further freezes. Ending a
 * sequence clears state and deactivates the GameObject, so runSequence reactivates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class LamaraBossHead : MonoBehaviour, IPausable
{
    public Animator Anim;
    public Material UnsaturatedMaterial;
    public Collider2D DamageCollider;
    public BoxCollider2D PlatformCollider;
    public Collider2D AuraTriggerCollider;
    public float UnfreezeDelay = 2.0f;
    public float UnfreezeShakeTime = 1.0f;
    public float SkipToLastStepDelay = 10.0f;
    public const string FROZEN_TAG = "frozen";

    public ProjectileLauncher ShootGroundLauncher;
    public Transform ShotTarget;
    public string ShootGroundAnimName = "lamarabosshead_shot_anim";
    public float InvincibilityChargeTimer = 1.5f;
    public ChargeParticleEffect ChargingEffect;

    public Transform WaterEffectLeftXPos;
    public Transform WaterEffectRightXPos;
    public Transform WaterEffectYPos;
    public GameObject WaterFx;

    public HeadSequence[] Sequences;
    public UnityEvent OnShakeUpdate;
    public UnityEvent OnResetShake;
    public UnityEvent OnFroze;
    public UnityEvent OnSequenceComplete;

    AnimParams.Bool _hurt;
    AnimParams.Bool _attacking;

    Timer _frozenTimer;
    Timer _sequenceStepTimer;
    Timer _skipToLastStepTimer;
    Timer _invincibilityChargeTimer;
    /// <summary>
    /// Index into Sequences; -1 means no sequence is running, and updateSequence and
    /// OnSkipToLastStep then do nothing.
    /// </summary>
    int _currentSequenceIndex = -1;
    /// <summary>
    /// Starts at -1 so the first increment in updateSequence lands on step 0.
    /// </summary>
    int _currentStepIndex = -1;
    PathController _currentPath;
    /// <summary>
    /// Set by AllowProgress so steps marked WaitForMessage may start; cleared only in
    /// endSequenceAction.
    /// </summary>
    bool _allowProgress;
    /// <summary>
    /// While true, triggerHelper ignores light contacts, so the head cannot be frozen.
    /// </summary>
    bool _invincible;

    /// <summary>
    /// Seconds until the next water splash may spawn, counted down in FixedUpdate.
    /// </summary>
    float water_fx_timer;

    List<GameObject> _projectiles;
    /// <summary>
    /// Negated before each splash, so splashes alternate between the left and right positions.
    /// </summary>
    int _waterDir;

    public enum HeadAction
    {
        EMPTY,
        SequenceA,
        SequenceB,
        SequenceC,
        SequenceD,
        ShootGround,
        EndSequence
    }

    [Serializable]
    public class HeadSequence
    {
        public SequenceStep[] Steps;
    }

    [Serializable]
    public class SequenceStep
    {
        public bool WaitForMessage;
        public float Delay;
        public HeadAction Action;
        public PathController Path;
    }

    void Awake()
    {
        _hurt = new AnimParams.Bool(Anim, "hurt");
        _attacking = new AnimParams.Bool(Anim, "attacking");
        _frozenTimer = new Timer(UnfreezeDelay, false, false, unfreeze);
        _sequenceStepTimer = new Timer(1.0f, false, false, onExecuteStep);
        _skipToLastStepTimer = new Timer(SkipToLastStepDelay, false, false, OnSkipToLastStep);
        _invincibilityChargeTimer = new Timer(InvincibilityChargeTimer, false, false, onInvincibilityChargeComplete);

        _projectiles = new List<GameObject>();
        _waterDir = UnityEngine.Random.value < 0.5 ? -1 : 1;

        if (ShootGroundLauncher != null)
        {
            ShootGroundLauncher.OnProjectileDestroyedCallback = onProjectileDestroyed;
        }
    }

    /// <summary>
    /// SequenceA to SequenceD map to Sequences indices 0 to 3; EMPTY falls through and does
    /// nothing.
    /// </summary>
    public void DoAction( HeadAction action )
    {
        switch ( action )
        {
            case HeadAction.SequenceA:
                runSequence( 0 );
                break;
            case HeadAction.SequenceB:
                runSequence( 1 );
                break;
            case HeadAction.SequenceC:
                runSequence( 2 );
                break;
            case HeadAction.SequenceD:
                runSequence( 3 );
                break;
            case HeadAction.ShootGround:
                shootGroundAction();
                break;
            case HeadAction.EndSequence:
                endSequenceAction();
                break;
        }
    }

    public void StartInvincibleSequence()
    {
        ChargingEffect.IsAttacking = true;
        _invincibilityChargeTimer.resetAndStart();
    }

    /// <summary>
    /// Pauses the skip timer because the skip happens here directly, ends any running freeze, then
    /// jumps to the final steps and ignores light contacts until endSequenceAction.
    /// </summary>
    void onInvincibilityChargeComplete()
    {
        ChargingEffect.IsAttacking = false;

        _skipToLastStepTimer.Paused = true;

        if ( _frozenTimer.IsRunning )
        {
            _frozenTimer.complete();
        }

        OnSkipToLastStep();
        _invincible = true;
    }

    public void AllowProgress()
    {
        _allowProgress = true;
    }

    public void HurtComplete()
    {
        _hurt.Value = false;
    }

    public void AttackComplete()
    {
        _attacking.Value = false;
    }

    public void ResetState()
    {
        _hurt.Value = false;
        _attacking.Value = false;
    }

    public void DestroyProjectiles()
    {
        if ( _projectiles == null )
        {
            return;
        }

        // Destroys from the end of the list so each removal shifts no other entries.
        while ( _projectiles.Count > 0 )
        {
            Destroy( _projectiles[_projectiles.Count - 1] );
            _projectiles.RemoveAt( _projectiles.Count - 1 );
        }
    }

    public void OnProjectileCreated( GameObject projectile )
    {
        _projectiles.Add( projectile );
    }

    void onProjectileDestroyed( GameObject projectile )
    {
        // Also drops null entries left by projectiles destroyed elsewhere.
        _projectiles.RemoveAll( p => p == null || p == projectile );
    }

    void FixedUpdate()
    {
        _invincibilityChargeTimer.update();

        _frozenTimer.update();
        // Fires every fixed step during the last UnfreezeShakeTime seconds of a freeze; with the
        // defaults 2.0 and 1.0 it fires from 1 s remaining until unfreeze.
        if ( _frozenTimer.IsRunning && OnShakeUpdate != null && _frozenTimer.TimeRemaining <= UnfreezeShakeTime )
        {
            OnShakeUpdate.Invoke();
        }

        // While frozen, sequence steps and water splashes are held.
        if ( !_frozenTimer.IsRunning )
        {
            updateSequence();

            if ( WaterEffectYPos != null )
            {
                // water effects
                water_fx_timer = MathExtensions.Approach( water_fx_timer, 0f, Time.fixedDeltaTime );
                // Splashes spawn only while the head is above the water line, every 0.11 to 0.16
                // s.
                if ( transform.position.y > WaterEffectYPos.position.y && water_fx_timer <= 0f )
                {
                    water_fx_timer = UnityEngine.Random.Range( 0.11f, 0.16f );
                    _waterDir = -_waterDir;

                    if ( _waterDir > 0 )
                    {
                        MonoBehaviourExtensions.PooledRetain( WaterFx, new Vector2( WaterEffectLeftXPos.position.x, WaterEffectYPos.position.y ) )
                            .GetComponent<SpriteRenderer>().flipX = transform.lossyScale.x < 0;
                    }
                    else
                    {
                        MonoBehaviourExtensions.PooledRetain( WaterFx, new Vector2( WaterEffectRightXPos.position.x, WaterEffectYPos.position.y ) )
                            .GetComponent<SpriteRenderer>().flipX = transform.lossyScale.x >= 0;
                    }
                }
            }
        }

        // Updated outside the frozen check, so the skip countdown keeps running during freezes.
        _skipToLastStepTimer.update();
    }

    /// <summary>
    /// When no step delay is running, moves to the next step and starts its delay; onExecuteStep
    /// runs when the delay ends. Moving past the last step ends the sequence. A WaitForMessage step
    /// reached before AllowProgress makes the previous step restart instead, so that step repeats
    /// until progress is allowed.
    /// </summary>
    void updateSequence()
    {
        if ( _currentSequenceIndex >= 0 )
        {
            if ( !_sequenceStepTimer.IsRunning )
            {
                var sequence = Sequences[_currentSequenceIndex];

                _currentStepIndex++;
                if ( _currentStepIndex >= sequence.Steps.Length )
                {
                    endSequenceAction();
                }
                else
                {
                    if ( _allowProgress || !sequence.Steps[_currentStepIndex].WaitForMessage )
                    {
                        startStep( sequence.Steps[_currentStepIndex] );
                    }
                    else
                    {
                        // this re-uses the current step without waiting for the message
                        _currentStepIndex--;
                        startStep( sequence.Steps[_currentStepIndex] );
                    }
                }
            }
            else
            {
                // Completion of this timer calls onExecuteStep, the callback given in Awake.
                _sequenceStepTimer.update();
            }
        }
    }

    /// <summary>
    /// Resets the step index so the next updateSequence starts at step 0; the skip timer starts
    /// only when SkipToLastStepDelay is not negative.
    /// </summary>
    void runSequence( int sequenceIndex )
    {
        gameObject.SetActive( true );

        _currentSequenceIndex = sequenceIndex;
        _currentStepIndex = -1;
        _sequenceStepTimer.Paused = true;

        if ( SkipToLastStepDelay >= 0f )
        {
            _skipToLastStepTimer.resetAndStart();
        }
    }

    void startStep( SequenceStep step )
    {
        _sequenceStepTimer.reset( step.Delay );
        _sequenceStepTimer.start();
    }

    void onExecuteStep()
    {
        var step = Sequences[_currentSequenceIndex].Steps[_currentStepIndex];
        if ( step.Path != null )
        {
            runPath( step.Path );
        }

        if ( step.Action != HeadAction.EMPTY )
        {
            DoAction( step.Action );
        }
    }

    /// <summary>
    /// Halts any previous path before replacing it. When frozen, the new path is paused at once and
    /// unfreeze resumes it.
    /// </summary>
    void runPath( PathController risePath )
    {
        if ( _currentPath != null )
        {
            _currentPath.Halt(); // just to be safe
        }
        _currentPath = risePath;
        risePath.RunPaths( onPathComplete, this.transform );

        if ( _frozenTimer.IsRunning )
        {
            risePath.Pause();
        }
    }

    /// <summary>
    /// Ends the current sequence and clears freeze, charge and invincibility state;
    /// OnSequenceComplete fires before the GameObject is deactivated.
    /// </summary>
    void endSequenceAction()
    {
        _currentSequenceIndex = -1;
        _skipToLastStepTimer.Paused = true;
        _allowProgress = false;

        if ( _currentPath != null )
        {
            _currentPath.Halt();
            _currentPath = null;
        }

        if ( OnSequenceComplete != null )
        {
            OnSequenceComplete.Invoke();
        }
        if ( _frozenTimer.IsRunning )
        {
            _frozenTimer.complete();
        }
        ChargingEffect.IsAttacking = false;
        _invincibilityChargeTimer.Paused = true;
        _invincible = false;
        gameObject.SetActive( false );
    }

    /// <summary>
    /// Targets the second-to-last step and only ever jumps forward: with 5 steps it jumps to step 3
    /// when the current step is below 3, and updateSequence then advances to step 4. The animator
    /// is reset and the step timer restarted with 0.01 s, so the target step executes almost at
    /// once.
    /// </summary>
    public void OnSkipToLastStep()
    {
        if ( _currentSequenceIndex >= 0 )
        {
            int skipToStep = Sequences[_currentSequenceIndex].Steps.Length - 2;
            if ( skipToStep > _currentStepIndex )
            {
                if ( _currentPath != null )
                {
                    _currentPath.Halt();
                }

                AnimatorExtensions.Reset( Anim );
                _currentStepIndex = skipToStep;
                startStep( Sequences[_currentSequenceIndex].Steps[_currentStepIndex] );
                _sequenceStepTimer.reset( 0.01f );
                _sequenceStepTimer.start();
            }
        }
    }

    /// <summary>
    /// Clears the reference so later Halt, Pause or Resume calls skip a finished path.
    /// </summary>
    void onPathComplete( Transform pathedObject )
    {
        _currentPath = null;
    }

    void shootGroundAction()
    {
        Anim.Play( ShootGroundAnimName );
    }

    public void OnGroundShot()
    {
        // Aims at ShotTarget when set, else at the player.
        Vector2 dir = (ShotTarget != null ? ShotTarget : PlayerReference.Transform).position - transform.position;
        // Takes the z Euler angle, in degrees, of a rotation facing back along z with its up axis
        // along dir.
        float angle = Quaternion.LookRotation( Vector3.back, dir ).eulerAngles.z;
        ShootGroundLauncher.LaunchVolley( ShootGroundLauncher.transform.position, angle );
    }

    void OnTriggerEnter2D( Collider2D collider )
    {
        triggerHelper( collider );
    }

    void OnTriggerStay2D( Collider2D collider )
    {
        triggerHelper( collider );
    }

    /// <summary>
    /// Both trigger callbacks route here, so staying in contact with a light-affinity NPC refreezes
    /// the head every physics step.
    /// </summary>
    void triggerHelper( Collider2D collider )
    {
        if ( _invincible )
        {
            return;
        }

        var id = collider.GetComponent<NPCID>();
        if ( id != null && id.DamageAffinity == NPCID.Affinity.Light )
        {
            freeze();
        }
    }

    /// <summary>
    /// Restarting the timer on each call means continued contact keeps the head frozen for a full
    /// UnfreezeDelay after the last contact.
    /// </summary>
    void freeze()
    {
        _frozenTimer.resetAndStart();
        tag = FROZEN_TAG;
        DamageCollider.tag = FROZEN_TAG;
        PlatformCollider.gameObject.SetActive( true );

        if ( OnFroze != null )
        {
            OnFroze.Invoke();
        }

        if ( _currentPath != null )
        {
            _currentPath.Pause();
        }
    }

    /// <summary>
    /// Restores the "deadly" tag on the head and its damage collider and removes the platform.
    /// </summary>
    void unfreeze()
    {
        tag = "deadly";
        DamageCollider.tag = "deadly";
        PlatformCollider.gameObject.SetActive( false );

        if ( OnResetShake != null )
        {
            OnResetShake.Invoke();
        }

        if ( _currentPath != null )
        {
            _currentPath.Resume();
        }
    }
}
