/*
 * Picks a random sprite at start unless currentsprite is preset, and applies it on every physics
 * step.
 */
using UnityEngine;
using UnityEngine.UI;

public class randomsprite : MonoBehaviour {
    public Sprite[] sprites;
    public int currentsprite = -1;
	void Start () {
		if(currentsprite==-1)
		{
			currentsprite = Random.Range(0,sprites.Length);
		}
	}
	
	
	void FixedUpdate () {
        GetComponent<SpriteRenderer>().sprite = sprites[currentsprite];
	}
}
