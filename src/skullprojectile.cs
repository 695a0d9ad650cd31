/*
 * Destroys this projectile when the linked chtal_object's animator is in either teleport state on
 * layer 0 and the projectile is still in its appear state or its accelerate_that_much exceeds 70.
 */
using UnityEngine;

public class skullprojectile : MonoBehaviour
{

	public GameObject chtal_object;
	private Animator _chtalAnim;
	private Animator _ourAnim;
	private projectile _projectile;

	private void Start()
	{
		if (this.chtal_object != null)
		{
			this._chtalAnim = this.chtal_object.GetComponent<Animator>(); 
		}
		this._ourAnim = GetComponent<Animator>();
		this._projectile = GetComponent<projectile>();
	}

	private void FixedUpdate()
	{
		// A missing chtal_object, animator or projectile component turns the check off
		// permanently, because the references are fetched only in Start.
		if (this._chtalAnim == null || this._ourAnim == null || this._projectile == null)
		{
			return;
		}
		AnimatorStateInfo currentAnimatorStateInfo = this._chtalAnim.GetCurrentAnimatorStateInfo(0);
		AnimatorStateInfo currentAnimatorStateInfo2 = this._ourAnim.GetCurrentAnimatorStateInfo(0);

		if (currentAnimatorStateInfo.IsName("chtal_teleport_disappears_anim") || currentAnimatorStateInfo.IsName("chtal_teleport_appears_anim"))
		{
			if( currentAnimatorStateInfo2.IsName("skull_projectile_appear_anim") || this._projectile.accelerate_that_much > 70f )
			{
				Destroy(base.gameObject);
			}
		}
	}
}
