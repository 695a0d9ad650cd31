/*
 * Drives the arm animator of the player character. Start subscribes SetAnimatorBoolParam to the
 * player's OnAnimatorParamChange, so bool parameters the player raises are mirrored here. On each
 * fixed step, FixedUpdate places the arm at the head, copies the player renderer's visibility,
 * facing and hurt state, and spawns charge particles while charging_attack is in range.
 * SetAnimProperties, the throw and attack methods and the screen-transition pair are called from
 * outside to push animator values and clips.
 */
using UnityEngine;

public class barbararm2 : MonoBehaviour, IPausable
{
    public player player;
    public Animator armanim;
    private SpriteRenderer spriterendererarm;
    private playercontroller control;
    private Renderer _renderer;
    private Renderer _playerRenderer;
    public GameObject headtransform;
    public DestroyAtAnim charge_particle;
    private float charge_spawn_cooldown;
    private AnimParams.Float _verticalVelocity;
    private AnimParams.Float _aerialAnimSpeed;

    private const string THROW_ANIM = "armthrow_anim";
    private const string THROW_UP_ANIM = "armupthrow_anim";
    private const string THROW_FLIP_ANIM = "armthrow_flip_anim";
    private const string THROW_UP_FLIP_ANIM = "armupthrow_flip_anim";

    void Start()
    {
        player = gameObject.GetComponentInParent<player>();
        armanim = GetComponent<Animator>();
        spriterendererarm = GetComponentInChildren<SpriteRenderer>();
        control = gameObject.GetComponentInParent<playercontroller>();
        _renderer = GetComponent<Renderer>();
        _playerRenderer = player.GetComponent<Renderer>();
        // The AnimParams wrappers hold the animator and parameter names so that later writes only
        // need to set Value.
        this._verticalVelocity = new AnimParams.Float(this.armanim, "vertical_vel");
        this._aerialAnimSpeed = new AnimParams.Float(this.armanim, "aerial_spd");
        player.OnAnimatorParamChange += this.SetAnimatorBoolParam;
    }

    public void SetAnimProperties(float speed, bool grounded, bool attack, float charging, float yVel)
    {
        armanim.SetFloat("speed", speed);
        armanim.SetBool("grounded", grounded);
        armanim.SetBool("attack", attack);
        armanim.SetFloat("charging", charging);
        this._verticalVelocity.Value = yVel;
    }

    void FixedUpdate()
    {
        // Assigning a Vector2 to the position sets z to 0, so the arm tracks the head on the
        // plane.
        transform.position = new Vector2(headtransform.transform.position.x, headtransform.transform.position.y);
        
        if(charge_spawn_cooldown > 0)
        {
            // The cooldown drains five times faster than real time. With a 0.02 s step, 0.1 is
            // removed per step, so a 0.15 cooldown lasts two steps and 0.01 lasts one.
            charge_spawn_cooldown -=Time.fixedDeltaTime * 5;
        }

        // The renderer is overwritten with the player's visibility on every step. A value set by
        // Blink therefore holds only until the next fixed step.
        if(!_playerRenderer.enabled)
        {
            _renderer.enabled = false;
        }
        else if (_playerRenderer.enabled)
        {
            _renderer.enabled = true;
        }


        if (player.direction == -1)
        {
            spriterendererarm.flipX = true;
        }
        else if (player.direction == 1)
        {
            spriterendererarm.flipX = false;
        }

        if(player.state == PlayerStates.hurt)
        {
            armanim.SetBool("hurt", true);
        }
        else
        {
            armanim.SetBool("hurt", false);
        }

        // Values from 9 to 39 give the slower stream. From 46 on, a particle spawns every step.
        // Values from 40 to 45 spawn none.
        if(player.charging_attack > 8 && player.charging_attack < 40 && charge_spawn_cooldown <= 0)
        {
            var retainedObject = charge_particle.PooledRetain(transform.position, Quaternion.identity);
            // Each particle starts at a random point within ±1.2 units of the arm on each axis.
            retainedObject.transform.position = new Vector2(transform.position.x + Random.Range(-1.2f, 1.2f),  transform.position.y + Random.Range(-1.2f, 1.2f));
            var dist = Vector2.Distance(retainedObject.transform.position, transform.position);
            // This aims at a point 0.5 units above the arm, with a speed of twice the distance to
            // the arm. A particle one unit to the right gets a direction of about (-0.89, 0.45)
            // and a velocity of about (-1.79, 0.89).
            var dir = ((Vector2)(transform.position - new Vector3(retainedObject.transform.position.x, retainedObject.transform.position.y - 0.5f, 0))).normalized;
            retainedObject.GetComponent<Rigidbody2D>().velocity = dir * dist * 2;
            charge_spawn_cooldown = 0.15f;
        }
        if(player.charging_attack >= 46 && charge_spawn_cooldown <= 0)
        {
            var retainedObject = charge_particle.PooledRetain(transform.position, Quaternion.identity);
            retainedObject.transform.position = new Vector2(transform.position.x + Random.Range(-1.2f, 1.2f),  transform.position.y + Random.Range(-1.2f, 1.2f));
            var dist = Vector2.Distance(retainedObject.transform.position, transform.position);
            var dir = ((Vector2)(transform.position - new Vector3(retainedObject.transform.position.x, retainedObject.transform.position.y - 0.5f, 0))).normalized;
            retainedObject.GetComponent<Rigidbody2D>().velocity = dir * dist * 2;
            charge_spawn_cooldown = 0.01f;
        }

    }

    public void Blink(bool visible)
    {
        _renderer.enabled = visible;
    }
    
    public void OnThrow(bool flip) 
    {
        // Animator.Play needs the animator's GameObject to be active, so it is turned on first.
        if(!armanim.gameObject.activeInHierarchy) {
            armanim.gameObject.SetActive(true);
        }
        
        armanim.Play(!flip ? THROW_ANIM : THROW_FLIP_ANIM);
    }
    
    public void OnUpThrow(bool flip) 
    {
        if(!armanim.gameObject.activeInHierarchy) {
            armanim.gameObject.SetActive(true);
        }
        
        armanim.Play(!flip ? THROW_UP_ANIM : THROW_UP_FLIP_ANIM);
    }
    
    public void OnAttack() 
    {
        if(!armanim.gameObject.activeInHierarchy) {
            armanim.gameObject.SetActive(true);
        }
        armanim.Play("armbarbar_attack_anim");
    }
    
    /// Interface compliance for script generalization
    public void SetAnimatorBoolParam(string paramName, bool state)
    {
        // This null check covers callbacks that arrive before Start has assigned the animator.
        if (armanim != null)
        {
            armanim.SetBool(paramName, state);
        }
    }

    public void StartScreenTransition()
    {
        // aerial_spd is set to 0 only when the player is airborne. EndScreenTransition sets it
        // back to 1 in every case.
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
