/*
 * Each fixed step, moves this UI element to the screen point of TransformToFollow as seen by the
 * main camera.
 */
using UnityEngine;

public class WorldUIPositioner : MonoBehaviour
{
	private void Start()
	{
		update();
	}

	private void FixedUpdate()
	{
		update();
	}

	private void update()
	{
		transform.position = RectTransformUtility.WorldToScreenPoint( Camera.main, TransformToFollow.position );
	}

	public Transform TransformToFollow;
}
