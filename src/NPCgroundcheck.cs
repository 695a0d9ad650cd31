/*
 * Sets NPCMoveForward's grounded and submerged flags from this object's collider. The ground and
 * water masks are static and built once, on the first Awake. Each physics step sets submerged from
 * water contact and calls OnWaterSplash only when the body first enters water. Trigger enter and
 * stay set grounded, and trigger exit clears it.
 */
using UnityEngine;

public class NPCgroundcheck : MonoBehaviour, IPausable 
{
	NPCMoveForward npcmove;
	
	public bool IgnoreOnWake;

    public Vector2 ColliderPos
    {
        get
        {
            // Without a collider, the transform position alone is used.
            if ( groundCheck == null )
            {
                return ( Vector2 ) transform.position;
            }
            
            return ( Vector2 ) transform.position + groundCheck.offset;
        }
    }

    private Collider2D groundCheck;
    private static int _layermask;
    private static int _waterMask;
    
	void Awake()
	{
		npcmove = gameObject.GetComponentInParent <NPCMoveForward>();

        // Zero marks a static mask as not yet built, so the first instance computes it and every
        // later instance reuses it.
        if (_layermask == 0)
        {
            _layermask = GameLayers.GetLayerMask(8, 20, 12, 30);
        }

        if (_waterMask == 0)
        {
            _waterMask = GameLayers.GetLayerMask(4);
        }
        
        if ( groundCheck == null )
        {
            groundCheck = GetComponent <Collider2D> ();
        }

		// A missing movement component or rigidbody disables this check and skips the initial
		// ground test.
		if(npcmove == null)
		{
			Debug.LogError("NPCgroundcheck missing moveforward on: " + gameObject.name + " in scene: " + gameObject.scene.name);
			enabled = false;
			return;
		}
		if(npcmove.rigi == null)
		{
			Debug.LogError("NPCgroundcheck missing rigidbody on: " + gameObject.name + " in scene: " + gameObject.scene.name);
			enabled = false;
			return;
		}

        if (!IgnoreOnWake)
        {
            OnWake();
        }
    }
    
    void FixedUpdate()
    {
        if ( groundCheck.IsTouchingLayers ( _waterMask ) )
        {
            if ( !npcmove.submerged )
            {
                npcmove.OnWaterSplash ( );
            }
            npcmove.submerged = true;
        }
        else
        {
            npcmove.submerged = false;
        }
    }
    
    void OnWake()
    {
        // The 0.05 threshold lets a body that is nearly still or falling count as landed. Landing
        // also zeroes vertical velocity.
        if ( npcmove.rigi.velocity.y <= 0.05f
        &&	groundCheck.IsTouchingLayers ( _layermask ) )
        {
            npcmove.grounded = true;
            npcmove.rigi.velocity = new Vector2 ( npcmove.rigi.velocity.x, 0f );
        }
        else
        {
            npcmove.grounded = false;
        }
    }
	
	void OnTriggerEnter2D ( Collider2D col )
	{
		onTrigger( col );
	}
	
	void OnTriggerStay2D ( Collider2D col )
	{
		onTrigger( col );
	}
	
	void onTrigger( Collider2D col )
	{
		if ( npcmove.rigi.velocity.y <= 0.05f
		&&	groundCheck.IsTouchingLayers ( _layermask ) )
		{
            npcmove.grounded = true;
            npcmove.rigi.velocity = new Vector2 ( npcmove.rigi.velocity.x, 0f );
        }
	}
	
	void OnTriggerExit2D ( Collider2D col )
	{
		// Exit fires once per collider, so leaving one ground collider while still touching
		// another keeps grounded true.
		if ( !groundCheck.IsTouchingLayers ( _layermask ) )
		{
			npcmove.grounded = false;
		}
	}
}
