/*
 * Scrolls the material's main texture offset by USpeed and VSpeed per second, wrapping each
 * component with % 1.
 */
using UnityEngine;

public class UVAnimator : MonoBehaviour
{
	public float USpeed;
	
	public float VSpeed;

	void Start()
	{
	}

	void Update()
	{
		Vector2 offset = GetComponent<Renderer>().material.mainTextureOffset + new Vector2(USpeed * Time.deltaTime, VSpeed * Time.deltaTime);
		offset.x = offset.x % 1;
		offset.y = offset.y % 1;
		GetComponent<Renderer>().material.mainTextureOffset = offset;
	}
}
