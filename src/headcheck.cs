using UnityEngine;

public class headcheck : MonoBehaviour {

 private player player;
 private Collider2D _collider;

    private const int _groundMask = 256;

	// Use this for initialization
	void Start () 
	{
		player = gameObject.GetComponentInParent<player>();
        _collider = GetComponent<Collider2D>();
	}
	
	// Update is called once per frame
	void FixedUpdate () 
	{
        // Set every physics step, so it clears once contact ends.
        player.headcollision = _collider.IsTouchingLayers(_groundMask);
	}
}
