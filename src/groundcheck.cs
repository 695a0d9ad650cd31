/*
 * Checks the player's feet collider each physics step. It plays a landing thud, adds up time off
 * the ground and keeps the player's submerged flag current. Trigger enter and stay callbacks mark
 * the player grounded when touching ground-like layers, except during room transitions or the
 * jumped state.
 */
using UnityEngine;

public class groundcheck : MonoBehaviour, IPausable {
	
	public AudioClip thud;
	public bool hasthud;
	public float nottouchingground;
    
    private player player;
    private Collider2D _collider;

    private const int _groundMask = 1343230208;
    private const int _waterMask = 16;

	// Use this for initialization
	void Start () 
	{
		player = gameObject.GetComponentInParent<player>();
        _collider = GetComponent<Collider2D>();
	}
	
	void FixedUpdate()
	{
        // hasthud is cleared whenever the player is airborne, so the thud plays once per landing.
        if (player.grounded && !hasthud)
        {
			AudioSfxController.PlayClipAtPoint(thud, new Vector3(transform.position.x, transform.position.y, transform.position.z), 0.5f, 1f);
            hasthud = true;
        }
        if (!player.grounded)
        {
            hasthud = false;
        }
        // This counter grows while off the ground mask and is reset to 0 in OnGroundCheck.
        if (!_collider.IsTouchingLayers(_groundMask))
        {
            nottouchingground += Time.fixedDeltaTime;
        }

		if (_collider.IsTouchingLayers(_waterMask)) {
			// The splash plays only on the step the player enters water, not while staying in it.
			if (!player.submerged) {
				player.OnWaterSplash();
			}
			player.submerged = true;
		} else {
			player.submerged = false;
		}
	}

	private void OnTriggerStay2D(Collider2D col)
    {
        OnGroundCheck();
    }

	private void OnTriggerEnter2D(Collider2D col)
    {
        OnGroundCheck();
    }

    private void OnGroundCheck()
    {
        if (RoomLoadingManager.InTransition)
        {
            return;
        }
        // While in the jumped state, contacts are ignored, so the take-off step does not set
        // grounded again.
        if (player.state != PlayerStates.jumped)
        {
            if (gameObject.GetComponent<Collider2D>().IsTouchingLayers(LayerMask.GetMask("Ground")) ||
                gameObject.GetComponent<Collider2D>().IsTouchingLayers(LayerMask.GetMask("projectile_passthrough")) ||
                gameObject.GetComponent<Collider2D>().IsTouchingLayers(LayerMask.GetMask("platform")))
            {
                player.grounded = true;
                player.timernoground = 0;
                nottouchingground = 0;
            }
        }
        if (player.state != PlayerStates.jumped)
        {
            if (gameObject.GetComponent<Collider2D>().IsTouchingLayers(LayerMask.GetMask("prop")))
            {
                player.grounded = true;
                player.timernoground = 0;
                nottouchingground = 0;
            }
        }
    }
}
