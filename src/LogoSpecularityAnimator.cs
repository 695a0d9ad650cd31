/*
 * Loops a sweep forever: it snaps the object to startX, moves it right at speed units per second
 * until x reaches endX, then waits delay seconds.
 */
using System.Collections;
using UnityEngine;

public class LogoSpecularityAnimator : MonoBehaviour
{
	public float startX;
	
	public float endX;
	
	public float speed;
	
	public float delay;

	void Start()
	{
		StartCoroutine(AnimateSpecularity());
	}

	void Update()
	{
	}

	IEnumerator AnimateSpecularity()
	{
		for(;;)
		{
			transform.position = new Vector3(startX, transform.position.y, transform.position.z);
			while(transform.position.x < endX)
			{
				transform.position += new Vector3(Time.deltaTime * speed, 0, 0);
				yield return null;
			}
			yield return new WaitForSeconds(delay);
		}
	}
}
