/*
 * Pulses uniform scale between 0 and maxScale; the -π/2 phase starts the sine at 0, matching
 * Start.
 */
using UnityEngine;

public class NightAndDayMaskAnimator : MonoBehaviour
{
	public float speed;

	public float maxScale = 1f;

	void Start()
	{
		transform.localScale = new Vector3(0, 0, 0);
	}

	void Update()
	{
		float scale = (Mathf.Sin(Time.time * speed - Mathf.PI / 2) + 1) * 0.5f * maxScale;
		transform.localScale = new Vector3(scale, scale, scale);
	}
}
