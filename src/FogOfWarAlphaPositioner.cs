/*
 * Keeps this object over the dungeon character in x and y every frame, keeping its own z.
 */
using UnityEngine;

public class FogOfWarAlphaPositioner : MonoBehaviour 
{
	public Transform dungeonCharacter;
	
	void Start () 
	{
		
	}
	
	void Update () 
	{
		transform.position = new Vector3(dungeonCharacter.position.x, dungeonCharacter.position.y, transform.position.z);
	}
}
