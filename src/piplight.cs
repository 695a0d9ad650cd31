/*
 * Makes pip's light flicker around its base range and widen while bright light lasts.
 */
using UnityEngine;
using System.Collections;

public class piplight : MonoBehaviour, IPausable {
	
	pip pip;

	public float originalrange;
	float rangepercent;
	float rangepercent2;

	bool ON;

	// Use this for initialization
	void Start () {
		pip = gameObject.GetComponentInParent<pip>();

		// The flicker spread is 5 percent of the base range each way; with a base of 10, the range
		// lands between 9.5 and 10.5.
		rangepercent = originalrange / 20f;
		rangepercent2 = rangepercent + rangepercent;
	}
	
	void FixedUpdate () {
		// ON blocks new flickers until the running one restores the base range, and it suspends
		// bright-light scaling meanwhile.
		if (!ON && pip.brightlightduration <= 0) {
			StartCoroutine(OnWait());
			ON = true;
		}
		if (!ON && pip.brightlightduration > 0) {
			gameObject.GetComponent<Light>().range = originalrange * pip.brightstrength;
		}
	}

	IEnumerator OnWait() {
		yield return PausableWait.WaitForSecondsPausable(this, 0.05f + UnityEngine.Random.Range(0.02f, 0.04f));
		gameObject.GetComponent<Light>().range = originalrange - rangepercent + UnityEngine.Random.Range(0.0f, rangepercent2);
		yield return PausableWait.WaitForSecondsPausable(this, 0.05f + UnityEngine.Random.Range(0.05f, 0.18f));
		gameObject.GetComponent<Light>().range = originalrange;
		ON = false;
	}
}
