/*
 * Drives the head animator and sprite of the player character. It mirrors the player's sitting,
 * facing and hurt state on each fixed step, and takes speed, grounding, attack and vertical
 * velocity from SetAnimProperties. SetAnimController swaps in another animator controller, and
 * ResetAnimController brings back the one saved on the first swap. Start subscribes to the
 * player's OnAnimatorParamChange so that bool parameters are mirrored here, like in the arm.
 */
using UnityEngine;

public class barbarhead : MonoBehaviour, IPausable
{
    private player player;
    private Animator headanim;
    private SpriteRenderer spriterendererhead;
    private playercontroller control;
    /// <summary>
    /// Tracks whether the sit clip is playing, so that the sit and idle clips start only when the
    /// state changes and not on every step.
    /// </summary>
    bool seated = false;
    public AnimationClip sitanim;
    public AnimationClip idleanim;
    private AnimParams.Float _verticalVelocity;
    private AnimParams.Float _aerialAnimSpeed;
    private RuntimeAnimatorController _defaultHeadAnimatorController;

    void Start()
    {
        player = gameObject.GetComponentInParent<player>();
        headanim = GetComponent<Animator>();
        spriterendererhead = GetComponentInChildren<SpriteRenderer>();
        control = gameObject.GetComponentInParent<playercontroller>();
        this._verticalVelocity = new AnimParams.Float(this.headanim, "vertical_vel");
        this._aerialAnimSpeed = new AnimParams.Float(this.headanim, "aerial_spd");
        this.player.OnAnimatorParamChange += this.SetAnimatorBoolParam;
    }

    public void SetAnimProperties(float speed, bool grounded, bool attack, float charging, float yVel)
    {
        headanim.SetFloat("speed", speed);
        headanim.SetBool("grounded", grounded);
        headanim.SetBool("attack", attack);
        // Unlike the arm, the head does not write the charging value.
        this._verticalVelocity.Value = yVel;
    }

    public void SetAnimController(RuntimeAnimatorController animatorController)
    {
        // Saved only on the first call, so later calls keep the head's original controller as the
        // default.
        if (this._defaultHeadAnimatorController == null)
            this._defaultHeadAnimatorController = this.headanim.runtimeAnimatorController;
        // A null controller only records the default and leaves the current controller unchanged.
        if (animatorController != null)
        {
            this.headanim.runtimeAnimatorController = animatorController;
            this.headanim.Reset();
        }
    }

    public void ResetAnimController()
    {
        // If SetAnimController has never run, the saved default is still null, and null is
        // assigned here.
        this.headanim.runtimeAnimatorController = this._defaultHeadAnimatorController;
        this.headanim.Reset();
    }

    public void Blink(bool visible)
    {
        // This toggles the child sprite renderer that Start found, not a renderer on this object.
        spriterendererhead.enabled = visible;
    }
    
    void FixedUpdate()
    {
        if (player.state == PlayerStates.sit && seated == false)
        {
            seated = true;
            // Clips are played by name, so sitanim and idleanim must have names that match states
            // in the head's animator.
            headanim.Play(sitanim.name);
        }
        else if (player.state != PlayerStates.sit && seated)
        {
            headanim.Play(idleanim.name);
            seated = false;
        }

        if (player.direction == -1)
        {
            spriterendererhead.flipX = true;
        }
        else if(player.direction == 1)
        {
            spriterendererhead.flipX = false;
        }

        if(player.state == PlayerStates.hurt)
        {
            headanim.SetBool("hurt", true);
        }
        else
        {
            headanim.SetBool("hurt", false);
        }
    }
    
    /// Interface compliance for script generalization
    public void SetAnimatorBoolParam(string paramName, bool state)
    {
        if (headanim != null)
        {
            headanim.SetBool(paramName, state);
        }
    }
    
    public void StartScreenTransition()
    {
        if (!player.grounded)
        {
            this._aerialAnimSpeed.Value = 0;
        }
    }
    
    public void EndScreenTransition()
    {
        this._aerialAnimSpeed.Value = 1;
    }
}
