/*
 * Stores a movement direction, speed and delay for a trap path as inspector fields.
 */
using UnityEngine;

public class trap_path : MonoBehaviour
{
	public direction Direction;
   
	public float speed;
	public float delay;
   
	void Start()
	{
      
	}

	void FixedUpdate()
	{
      
	}

	public enum direction
	{
		UP, DOWN, RIGHT, LEFT
	}

}
