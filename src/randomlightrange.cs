/*
 * Makes a light flicker by setting its range to a random value around the starting range and then
 * back, one pausable coroutine at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class randomlightrange : MonoBehaviour, IPausable {

    float originalrange;
    private float rangepercent;
    private float rangepercent2;
    bool ON;
    public int percent_range = 20;
	void Start () {
        originalrange = gameObject.GetComponent<Light>().range;
        // Example: range 10 with percent_range 20 gives 0.5, so each flicker picks a range from
        // 9.5 to 10.5.
        rangepercent = originalrange / percent_range;
        rangepercent2 = rangepercent + rangepercent;
    }
	
	
	void FixedUpdate () {
        if (!ON)
        {
            StartCoroutine(OnWait());
            // ON blocks new flickers until the current one restores the range.
            ON = true;
        }
	}
    IEnumerator OnWait()
    {
        yield return this.WaitForSecondsPausable(0.05f+Random.Range(0.02f,0.04f));
        GetComponent<Light>().range = originalrange-rangepercent+Random.Range(0, rangepercent2);
        yield return this.WaitForSecondsPausable(0.05f+Random.Range(0.05f,0.18f));
        GetComponent<Light>().range = originalrange;
        ON = false;

    }
}
