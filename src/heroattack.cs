/*
 * A pooled melee slash that reports its knockback, direction and charge to hit handlers. Each
 * physics step it counts toward a "finished" tag and, once OnFade runs, fades its sprite out.
 * OnEnd returns it to the pool, and OnReturnToPool resets its fade, timer, tag and hit flag for
 * the next use.
 */
using UnityEngine;

public class heroattack : MonoBehaviour, IPausable, HeroAttackInterface {

    public const string ATTACK_LAYER = "heroattack";

	public float fadespeed=8f;
	public bool hashit;
	public float timer;
	public int direction = 1;
	public float pushpower;
	public float t;
	public float charge_multiplier = 1f;

	bool _chargeAttack;

	private SpriteRenderer spriterenderer;
	private Color start;
	private Color end;
	private bool fade=false;

    public Vector2 AttackOrigin { get; set; }

	public bool HasHit
	{
		get
		{
			return hashit;
		}
		set
		{
			hashit = value;
		}
	}

	public float PushPower
	{
		get
		{
			return pushpower;
		}
	}

	public int Direction
	{
		get
		{
			return direction;
		}
	}

	public bool ChargeAttack
	{
		get
		{
			return _chargeAttack;
		}
		set
		{
			// Setting this picks the knockback and damage multiplier together: charged slashes
			// push 4 with multiplier 2.5, normal ones 1.1 with 1.
			_chargeAttack = value;
			if (value)
			{
				pushpower = 4f;
				charge_multiplier = 2.5f;
			}
			else
			{
				pushpower = 1.1f;
				charge_multiplier = 1f;
			}
		}
	}

    public AttackType Type
    {
       get { return AttackType.Melee; }
    } 

    // Use this for initialization
    void Start () {
		charge_multiplier = 1f;
		spriterenderer = GetComponent<SpriteRenderer>();
		start = spriterenderer.color;
		// Same color with zero alpha, the target of the fade.
		end = new Color(start.r, start.g, start.b, 0);
	}

    void FixedUpdate()
    {
        if (fade)
        {
            // At fadespeed 8 and a 0.02 s step, t rises 0.16 per step, and Lerp clamps t at 1, so
            // the sprite is fully transparent after about seven steps.
            t += Time.fixedDeltaTime * fadespeed;
            spriterenderer.color = Color.Lerp(start, end, t);
        }
        // At a 0.02 s step the timer gains 1 per step and reaches 4, and the "finished" tag, on
        // the fourth step.
        timer += 50 * Time.fixedDeltaTime;
        if (timer >= 4)
        {
            tag = "finished";
        }
    }

    public void OnFade()
    {
        fade = true;
    }

    public void OnEnd()
    {
        ObjectPools.Release(gameObject);
    }

    void OnReturnToPool()
    {
        fade = false;
        t = 0;
        // The renderer is only cached in Start, so it can still be null if the object returns to
        // the pool before Start has run.
        if (spriterenderer != null)
        {
            spriterenderer.color = start;
        }
        timer = 0;
        tag = ATTACK_LAYER;
        hashit = false;
    }

    public bool OkToHitObject(GameObject obj)
    {
        return true;
    }

    public void RegisterHitWithObject(GameObject obj)
    {
    }

    public enum AttackType
    {
       Melee, Projectile
    }

}
