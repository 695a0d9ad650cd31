/*
 * Plays AnimOnEnter when a collider whose NPCID damage affinity matches Aura first touches this
 * trigger, and AnimOnExit 0.1 seconds after the last contact. Each stay callback restarts the
 * short timer, so unbroken contact keeps it running.
 */
using UnityEngine;

public class AuraActivateAnimation : MonoBehaviour, IPausable {

	public NPCID.Affinity Aura;
	public Animator anim;

	public string AnimOnEnter;
	public string AnimOnExit;

	private Timer _auraIsClose;

	void Awake()
	{
		_auraIsClose = new Timer( 0.1f, false, false, OnAuraMovedAway );
	}

	void FixedUpdate()
	{
		if ( _auraIsClose != null )
			_auraIsClose.update();
	}

	void OnTriggerStay2D( Collider2D other )
	{
		NPCID id = other.GetComponent<NPCID>();
		if ( id != null && id.DamageAffinity == Aura )
		{
			if ( !_auraIsClose.IsRunning )
				anim.Play( AnimOnEnter );

			_auraIsClose.resetAndStart();
		}
	}

	void OnAuraMovedAway()
	{
		anim.Play( AnimOnExit );
	}
}
