/*
 * Flickers a spot light's cone angle around its starting value, with one pausable coroutine
 * running at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class randomlightspotangle : MonoBehaviour , IPausable
{

	
	
	float originalangle;
	private float anglepercent;
	private float anglepercent2;
	public float range_randomness = 10;
	bool ON;
	private Light LightScript;
	void Start () 
    {
		LightScript = GetComponent<Light>();
        originalangle = LightScript.spotAngle;
		// Example: a 30 degree spot with range_randomness 10 gives 3, so each flicker sets an
		// angle from 27 to 33.
		anglepercent = originalangle/range_randomness;
		anglepercent2 = anglepercent+anglepercent;
	}

	
	void FixedUpdate () 
    {
        if (!ON)
        {

            StartCoroutine(OnWait());
            ON = true;
        }
	}

	private void OnReturnToPool()
	{
		// Clearing ON after stopping the coroutine lets flickering start again when the object is
		// reused.
		StopAllCoroutines();
		ON = false;
	}

	IEnumerator OnWait()
    {
        yield return this.WaitForSecondsPausable(0.05f+Random.Range(0.02f,0.04f));
		LightScript.spotAngle = originalangle-anglepercent+Random.Range(0,anglepercent2);
		yield return this.WaitForSecondsPausable(0.05f+Random.Range(0.05f,0.18f));
		LightScript.spotAngle = originalangle;
        ON = false;
		
    }



}
