/*
 * Jitters the object in a loop: each cycle waits 0.07 to 0.09 s, nudges local x and y by up to
 * 0.04 either way, waits 0.1 to 0.23 s, then restores the local position captured in Start.
 */
using System;
using System.Collections;

using UnityEngine;

public class shakepos : MonoBehaviour, IPausable
{

	private Vector3 originalplace;

	private bool ON;

	private void Start()
	{
		this.originalplace = new Vector3(base.gameObject.GetComponent<Transform>().localPosition.x, base.gameObject.GetComponent<Transform>().localPosition.y, base.gameObject.GetComponent<Transform>().localPosition.z);
	}

	private void FixedUpdate()
	{
		if (!this.ON)
		{
			// ON stays set until the coroutine finishes, so only one shake cycle runs at a time.
			base.StartCoroutine(this.OnWait());
			this.ON = true;
		}
	}

	private IEnumerator OnWait()
	{
		yield return PausableWait.WaitForSecondsPausable(this, 0.05f + global::UnityEngine.Random.Range(0.02f, 0.04f), true);
		base.transform.localPosition = new Vector3(base.gameObject.GetComponent<Transform>().localPosition.x - 0.04f + global::UnityEngine.Random.Range(0f, 0.08f), base.gameObject.GetComponent<Transform>().localPosition.y - 0.04f + global::UnityEngine.Random.Range(0f, 0.08f), base.gameObject.GetComponent<Transform>().localPosition.z);
		yield return PausableWait.WaitForSecondsPausable(this, 0.05f + global::UnityEngine.Random.Range(0.05f, 0.18f), true);
		base.transform.localPosition = this.originalplace;
		this.ON = false;
		yield break;
	}
}
