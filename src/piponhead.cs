/*
 * Mirrors a child sprite to the parent player's direction: -1 flips it, 1 unflips it, and any
 * other value leaves it as it is.
 */
using UnityEngine;

public class piponhead : MonoBehaviour {
	
	player player;

	SpriteRenderer spriterenderer;

	// Use this for initialization
	void Start () {
		player = gameObject.GetComponentInParent<player>();
		spriterenderer = GetComponentInChildren<SpriteRenderer>();
	}
	
	void FixedUpdate () {
		if (player.direction == -1) {
			spriterenderer.flipX = true;
		} else if (player.direction == 1) {
			spriterenderer.flipX = false;
		}
	}
}
