/*
 * Sets the animator's speed once to a random value between minmax.x and minmax.y.
 */
using UnityEngine;

public class random_anim_speed:MonoBehaviour 
{
	public Animator anim;
	public Vector2 minmax;
	void Start () 
	{
		anim.speed = Random.Range(minmax.x,minmax.y);
	}
}
