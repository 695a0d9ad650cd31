/*
 * Spawns pooled particles around this object that fly inward while IsAttacking is set, so a held
 * charge attack has a visible build-up. FixedUpdate raises _chargingAttack by 50 per second.
 * Particles then appear from 8 to 40 (about 0.16 to 0.8 seconds), none from 40 to 46, and a faster
 * stream from 46 (about 0.92 seconds) onward. _cooldown spaces out the spawns.
 */
using NaughtyAttributes;
using UnityEngine;

public class ChargeParticleEffect : MonoBehaviour, IPausable
{
	// Token: 0x060018D4 RID: 6356 RVA: 0x00056EB2 File Offset: 0x000550B2
	private void FixedUpdate()
	{
		if (IsAttacking)
		{
			_chargingAttack += Time.fixedDeltaTime * 50f;
		}
		else
		{
			// When the attack stops, both counters are cleared so the next charge starts its
			// timeline from zero.
			_chargingAttack = 0;
			_cooldown = 0;
			return;
		}

		if (_cooldown > 0)
		{
			// The cooldown falls at 5 per second, so the 0.15 set below gives 0.03 seconds between
			// spawns.
			_cooldown -= Time.fixedDeltaTime * 5f;
		}

		if (_chargingAttack > 8f && _chargingAttack < 40f && _cooldown <= 0)
		{
			DestroyAtAnim destroyAtAnim = ChargeParticle.PooledRetain(transform.position, Quaternion.identity);
			// The particle is moved to a random point in a square of half-width MaxSpawnRange
			// around this object.
			destroyAtAnim.transform.position = new Vector2(transform.position.x + Random.Range(-MaxSpawnRange, MaxSpawnRange),transform.position.y + Random.Range(-MaxSpawnRange, MaxSpawnRange));
			var mag = Vector2.Distance(destroyAtAnim.transform.position, transform.position);
			// Subtracting the offset aims the particle at this object's position shifted by minus
			// CenterYOffset on Y. With the default of -0.5, that point is 0.5 above the object.
			Vector2 directionToPlayer = (transform.position - new Vector3(destroyAtAnim.transform.position.x, destroyAtAnim.transform.position.y + CenterYOffset,0)).normalized;
			// Speed scales with the particle's distance, so particles spawned farther out move
			// faster. At the default range and multiplier, the top speed is about 1.2 × √2 × 2 ≈
			// 3.4.
			destroyAtAnim.GetComponent<Rigidbody2D>().velocity = directionToPlayer * mag * SpeedMult;
			if (ColorizeParticles)
			{
				destroyAtAnim.GetComponent<SpriteRenderer>().color = ParticleColor;
			}

			_cooldown = 0.15f;
		}

		if (_chargingAttack >= 46f && _cooldown <= 0f)
		{
			DestroyAtAnim destroyAtAnim = ChargeParticle.PooledRetain(transform.position, Quaternion.identity);
			destroyAtAnim.transform.position = new Vector2(transform.position.x + Random.Range(-MaxSpawnRange, MaxSpawnRange),transform.position.y + Random.Range(-MaxSpawnRange, MaxSpawnRange));
			var mag = Vector2.Distance(destroyAtAnim.transform.position, transform.position);
			Vector2 directionToPlayer = (transform.position - new Vector3(destroyAtAnim.transform.position.x, destroyAtAnim.transform.position.y + CenterYOffset,0)).normalized;
			destroyAtAnim.GetComponent<Rigidbody2D>().velocity = directionToPlayer * mag * SpeedMult;
			if (ColorizeParticles)
			{
				destroyAtAnim.GetComponent<SpriteRenderer>().color = ParticleColor;
			}

			// A cooldown of 0.01 drains in 0.002 seconds, so in practice a particle spawns on
			// every physics tick once fully charged.
			_cooldown = 0.01f;
		}
	}
	
	public float MaxSpawnRange = 1.2f;
	
	public float SpeedMult = 2f;
	
	public float CenterYOffset = -0.5f;
	
	public DestroyAtAnim ChargeParticle;
	
	public bool ColorizeParticles;
	
	[ShowIf("ColorizeParticles")]
	public Color ParticleColor;
	
	[ReadOnly]
	[SerializeField] public bool IsAttacking;

	private float _cooldown;

	private float _chargingAttack;
}
