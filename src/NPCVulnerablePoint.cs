/*
 * Passes hits on one collider of an enemy to its parent NPCBrain, so a body part can receive
 * attacks, pip contacts, traps and thrown stones, each allowed by its own flag. Every accepted hit
 * is wrapped in prepareInteraction and finalizeInteraction. These lift the brain's Invulnerable
 * flag for the call and restore it afterwards when MaintainBaseInvulnerability is set. Each hit
 * also sets a local invincibility value that FixedUpdate decays; that value, or the brain's own if
 * chosen, gates further hits. FixedUpdate also keeps the point's local x on the side MoveForward
 * faces.
 */
using NaughtyAttributes;
using UnityEngine;

public class NPCVulnerablePoint : MonoBehaviour, IPausable
{
	//
	// public
	//

	public NPCBrain ParentBrain;

	[ShowIf( "XOffsetFromMoveforward" )]
	public NPCMoveForward MoveForward;

	public bool XOffsetFlip;

	public bool UseBrainInvincibilityTimer;

	public bool OverrideBrainInvincibilityTimer;

	public bool MaintainBaseInvulnerability = true;

	public bool XOffsetFromMoveforward = true;

	public bool CanBeHitByAttacks = true;

	public bool CanBeHitByPip = true;

	public bool CanBeHitByStones = true;

	public bool CanBeHitByTraps = true;

	//
	// private
	//

	bool _wasInvulnerable;


	float _invincibility;

	/// <summary>
	/// A fresh value of 11 decays at 58 per second, so it lasts about 0.19 seconds.
	/// </summary>
	const float INVINCIBILITY_DECAY_RATE = 58f;
	
	//
	// internal
	//

	void FixedUpdate()
	{
		if( _invincibility > 0 )
		{
			_invincibility -= Time.fixedDeltaTime * INVINCIBILITY_DECAY_RATE;
		}

		if( XOffsetFromMoveforward == true )
		{
			// With flip set and dir -1 this gives +1; Abs keeps the distance set in the editor and
			// changes only its side.
			int dir_offset = ( XOffsetFlip ? -1 : 1 ) * MoveForward.dir;
			transform.SetLocalX( dir_offset * Mathf.Abs( transform.localPosition.x ) );
		}
	}

	void OnTriggerEnter2D( Collider2D collision )
	{
		GameObject target = collision.gameObject;

		// Pip hits are checked on first contact here and again on every physics step in
		// OnTriggerStay2D.
		if( CanBeHitByPip == true && ParentBrain.CanBeHitByPip( target ) )
		{
			prepareInteraction();

			ParentBrain.HitByPip( target );

			finalizeInteraction();
		}
	}

	void OnTriggerStay2D( Collider2D collision )
	{
		GameObject target = collision.gameObject;

		// A local copy, so the brain's timer can be used in its place without changing
		// _invincibility.
		float Invincibility = _invincibility;

		if( UseBrainInvincibilityTimer )
		{
			Invincibility = ParentBrain.Invincibility;
		}

		if( CanBeHitByAttacks == true && ParentBrain.CanBeAttackedByTarget( target, Invincibility ) )
		{
			prepareInteraction();
			
			ParentBrain.OnAttacked( collision );

			finalizeInteraction();
		}

		if( CanBeHitByPip == true && ParentBrain.CanBeHitByPip( target ) )
		{
			prepareInteraction();
			
			ParentBrain.HitByPip( target );

			finalizeInteraction();
		}

		if( CanBeHitByTraps == true && ParentBrain.CanBeHitByTrap( target, Invincibility ) )
		{
			prepareInteraction();
			
			ParentBrain.OnHitByTrap( target );

			finalizeInteraction();
		}
		// Runs after the hit checks, so a value of 11 just set by finalizeInteraction reaches the
		// brain.
		if( OverrideBrainInvincibilityTimer )
		{
			ParentBrain.Invincibility = _invincibility;
		}
	}

	void OnCollisionEnter2D( Collision2D target )
	{
		float Invincibility = _invincibility;

		if( UseBrainInvincibilityTimer )
		{
			Invincibility = ParentBrain.Invincibility;
		}

		if( CanBeHitByStones == true && ParentBrain.CanBeHitByThrowable( target, Invincibility ) )
		{
			prepareInteraction();

			ParentBrain.HitByThrowable( target.gameObject.GetComponent<thrownitem>() );

			finalizeInteraction();
		}

		if( OverrideBrainInvincibilityTimer )
		{
			ParentBrain.Invincibility = _invincibility;
		}
	}

	void prepareInteraction()
	{
		if( this.enabled == true )
		{
			// Recorded before clearing the flag, so finalizeInteraction knows whether to restore
			// it.
			_wasInvulnerable = ParentBrain.Invulnerable;

			if( _wasInvulnerable == true )
			{
				ParentBrain.Invulnerable = false;
			}
		}
	}

	void finalizeInteraction()
	{
		if( this.enabled == true )
		{
			if( MaintainBaseInvulnerability == true && _wasInvulnerable == true )
			{
				ParentBrain.Invulnerable = true;
			}
		}

		// Set even when the component is disabled, so every passed-on hit starts a new
		// invincibility window.
		_invincibility = 11f;
	}
}
