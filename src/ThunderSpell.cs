/*
 * Each physics step, casts a ray 20 units down against the Ground layer and draws it in red to the
 * hit point, or in green at full length on a miss. It also handles the thunder sound and screen
 * shake callbacks.
 */
using System;
using UnityEngine;

public class thunderspell : MonoBehaviour
{
	private void FixedUpdate()
	{
		RaycastHit2D hitInfo = Physics2D.Raycast(transform.position, Vector2.down, 20.0f, LayerMask.GetMask(new[] { "Ground" }));
        
        if (hitInfo.collider != null)
        {
            Debug.DrawLine(transform.position, hitInfo.point, Color.red);
        }
        else
        {
            Debug.DrawLine(transform.position, (Vector2)transform.position + (Vector2.down * 20.0f), Color.green);
        }
	}
	
	private void OnThunderSound()
	{
		// The integer overload of Random.Range excludes its upper bound, so this returns 0 or 1
		// with equal odds and picks thunder1 or thunder2.
		randomsound = UnityEngine.Random.Range(0, 2);
		
		if (randomsound == 0)
		{
			// The pitch is set on this object's AudioSource, while the clip itself plays through
			// AudioSfxController at a point 4 units below the object.
			gameObject.GetComponent<AudioSource>().pitch = UnityEngine.Random.Range(0.5f, 1.10f);
			AudioSfxController.PlayClipAtPoint(thunder1, new Vector2(transform.position.x, transform.position.y - 4));
		}
		else
		{
			gameObject.GetComponent<AudioSource>().pitch = UnityEngine.Random.Range(0.5f, 1.10f);
			AudioSfxController.PlayClipAtPoint(thunder2, new Vector2(transform.position.x, transform.position.y - 4));
		}
	}
	
	private void OnScreenShake()
	{
		CameraShakeHelpers.ShakeWithImpact(Camera.main, 2.0f);
	}
	
	private int randomsound;
	public AudioClip thunder1, thunder2;
}
