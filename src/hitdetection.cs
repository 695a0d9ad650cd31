/*
 * Handles the hero being hurt by deadly objects, traps and projectiles. Trigger contacts and
 * "proj_hit" events from a parent EventNotifier both pass through canBeHitByTrap, then hitByTrap
 * applies damage, an optional explosion push and a knockback velocity. Contacts also make blobs
 * panic and start ground fire's destruction. LateUpdate keeps the detector on the hero's position.
 */
using UnityEngine;

public class hitdetection : MonoBehaviour, IPausable
{
	public const string DEADLY_TAG = "deadly";
    public const string GROUND_FIRE_ID = "ground_fire";

	public Transform barbar;
	public Transform hitdetector;

    void Awake()
    {
        EventNotifier notifier = GetComponentInParent<EventNotifier>();
        if (notifier != null)
        {
            notifier.Listen("proj_hit", this, onHitByProjectile);
        }
    }

    void OnTriggerEnter2D(Collider2D target)
	{
		// Enter and Stay both call OnHit, so contact is checked on every physics step of the
		// overlap, and canBeHitByTrap decides whether damage applies again.
		OnHit(target);
	}

	void OnTriggerStay2D(Collider2D target)
	{
		OnHit(target);
	}

	void OnHit(Collider2D target)
	{
		if (target.gameObject.tag == DEADLY_TAG || target.gameObject.tag == "trap")
		{
			NPCID id = target.GetComponent<NPCID>();
			if (canBeHitByTrap(id))
			{
				hitByTrap(id);
                if (id.destructable_projectile)
				{
					target.GetComponent<projectile>().Hit(gameObject.layer, false);
				}
			}
			// Blob panic and ground fire destruction below run whether or not the hero took
			// damage.
			var killerId = target.gameObject.GetComponent<NPCID>().ID;

			if (killerId == "blob")
				target.gameObject.GetComponent<NPCblobbrain>().Panic();

            if (killerId == GROUND_FIRE_ID)
            {
                var destroyEffect = target.GetComponent<DestroyOnCollision>();
                destroyEffect.BeginDestruction();
            }
		}
	}

    void onHitByProjectile(EventNotifier.Event e)
    {
        NPCID id = ((ProjectileHitEvent)e).ProjectileObject.GetComponent<NPCID>();
        if (id != null && canBeHitByTrap(id))
        {
            hitByTrap(id);
        }
    }

    bool canBeHitByTrap(NPCID npcid)
    {
        // Damage needs a living source that is not stunned and a hero who is not invincible.
        return npcid.life > 0 && npcid.state != State.stun && !PlayerReference.PlayerScript.invincibility;
    }

    void hitByTrap(NPCID npcid)
    {
        if (npcid.explosion_power != 0)
        {
            // The blast center sits 1.8 units below the trap, so the push tends to lift the hero.
            Vector3 trappos = new Vector3(npcid.transform.position.x, npcid.transform.position.y - 1.8f, 0);
            AddExplosionForce(PlayerReference.PlayerScript.rigi, npcid.explosion_power * 100.0f, trappos, npcid.explosion_radius);
        }

        PlayerReference.PlayerScript.OnHurt();
        GlobalStats.DamageHero(npcid.attackpower);

        // Manual knockback is scaled by 3 and the push multiplier; otherwise the hero is pushed
        // horizontally away from the trap at 3 times the multiplier.
        if (npcid.UseManualKnockback)
        {
            PlayerReference.PlayerScript.rigi.velocity = npcid.GetManualKnockback() * 3f * npcid.pushmultiplier;
        }
        else
        {
            if (barbar.transform.position.x < npcid.transform.position.x)
            {
                PlayerReference.PlayerScript.rigi.velocity = new Vector2(-3 * npcid.pushmultiplier, 0);
            }
            else
            {
                PlayerReference.PlayerScript.rigi.velocity = new Vector2(3 * npcid.pushmultiplier, 0);
            }
        }
    }

    void AddExplosionForce(Rigidbody2D body, float expForce, Vector3 expPosition, float expRadius)
    {
        var dir = (body.transform.position - expPosition);
        // Force falls off linearly with distance: at distance 1 and radius 2 calc is 0.5, and at
        // or beyond the radius it is 0.
        float calc = 1 - (dir.magnitude / expRadius);
        if (calc <= 0)
        {
            calc = 0;
        }

        body.AddForce(dir.normalized * expForce * calc);
    }

    void LateUpdate()
	{
		hitdetector.position = barbar.position;
	}
}
