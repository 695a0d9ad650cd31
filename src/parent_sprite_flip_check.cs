/*
 * Each fixed step, this copies lead_sprite's horizontal flip onto this object's sprite, and leaves
 * it unflipped when no lead sprite is set.
 */
using UnityEngine;

public class parent_sprite_flip_check : MonoBehaviour {

    public SpriteRenderer lead_sprite;

	void Start () {
		
	}
	
	void FixedUpdate () {
        if (lead_sprite !=null && lead_sprite.flipX == true)
        {
            GetComponent<SpriteRenderer>().flipX = true;
        }
        else
        {
            GetComponent<SpriteRenderer>().flipX = false;
        }
	}
}
