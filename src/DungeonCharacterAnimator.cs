/*
 * Swings the object along x between -3 and 3 on a cosine, mirroring its x scale for every other
 * half period. Each instance gets its own random phase and speed, so copies fall out of step.
 */
using UnityEngine;

public class DungeonCharacterAnimator : MonoBehaviour 
{
	private float _initialRandomTime;
	
	private float _randomSpeed;
	
	void Start()
	{
		_initialRandomTime = Random.Range(0, 3f);
		_randomSpeed = Random.Range(1f, 1.7f);
	}

	void Update () 
	{
		float time = Time.time * _randomSpeed + _initialRandomTime;
		transform.position = new Vector3(Mathf.Cos(time) * 3f, transform.position.y, transform.position.z);

		if(time % (Mathf.PI * 2) < Mathf.PI)
		{
			transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		}
		else
		{
			transform.localScale = new Vector3(-0.5f, 0.5f, 0.5f);
		}
	}
}
