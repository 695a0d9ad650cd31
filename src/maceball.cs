/*
 * Drives a swinging mace ball from the angular velocity of the linked stick's Rigidbody2D, which
 * sets its animation and whether it counts as a trap. A hero attack touching it plays a sound and
 * scatters pooled hit effects.
 */
using System;
using UnityEngine;

public class maceball : MonoBehaviour, IPausable
{
	private void Start()
	{
		this.anim = base.GetComponent<Animator>();
	}

	private void FixedUpdate()
	{
		if (this.uses_maceball_anims)
		{
			// Speed scales with spin rate, so 90 degrees per second gives 1.
			this.anim.SetFloat("speed", Mathf.Abs(this.mace_stick.GetComponent<Rigidbody2D>().angularVelocity) / 90f);
		}
		// Between -20 and 20 neither clip is started again, so the current one keeps playing.
		if (this.mace_stick.GetComponent<Rigidbody2D>().angularVelocity <= -20f && this.uses_maceball_anims)
		{
			this.anim.Play("macetrap_anim");
		}
		else if (this.mace_stick.GetComponent<Rigidbody2D>().angularVelocity >= 20f && this.uses_maceball_anims)
		{
			this.anim.Play("macetrap_anim_reverse");
		}
		// Below 50 degrees per second, with the stick's macetrap not ON, the ball drops the trap
		// tag.
		if (Mathf.Abs(this.mace_stick.GetComponent<Rigidbody2D>().angularVelocity) < 50f && !this.mace_stick.GetComponent<macetrap>().ON)
		{
			base.tag = "Untagged";
			return;
		}
		base.tag = "trap";
	}

	private void OnTriggerEnter2D(Collider2D target)
	{
		if (!(target.tag == "heroattack"))
		{
			return;
		}
		HeroAttackInterface component = target.GetComponent<HeroAttackInterface>();
		// HasHit lets each attack set off this reaction only once.
		if (component.HasHit)
		{
			return;
		}
		AudioSfxController.PlayClipAtPoint(this.tink, new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z), 0.5f, 1f);
		component.HasHit = true;
		FadeEffect hitEffect = this.hit.PooledRetain(base.transform.position, Quaternion.identity);
		hitEffect.transform.position = new Vector2(target.transform.position.x, target.transform.position.y);
		for (int i = 0; i < 3; i++)
		{
			FadeEffect arrow = this.hitarrow.PooledRetain(base.transform.position, Quaternion.identity);
			// Whole degrees from 0 to 359, used as given by MoveRotation and converted to radians
			// for the velocity.
			float num = UnityEngine.Random.Range(0, 360);
			float num2 = num / 180f * 3.14159274f;
			arrow.GetComponent<Rigidbody2D>().MoveRotation(num);
			arrow.transform.position = new Vector2(target.transform.position.x, target.transform.position.y);
			arrow.GetComponent<Rigidbody2D>().velocity = new Vector3(4f * Mathf.Cos(num2), 4f * Mathf.Sin(num2));
		}
	}

	public GameObject mace_stick;

	public FadeEffect hit;

	public FadeEffect hitarrow;

	public AudioClip tink;

	private Animator anim;

	public bool uses_maceball_anims = true;
}
