/*
 * Spins the required PixelRotation while running, advancing an unsnapped angle _rot by
 * RotationSpeed degrees per second times RotationDirection and writing it out snapped to sprite
 * steps.
 */
using PixelArtRotation;
using UnityEngine;

[RequireComponent(typeof(PixelRotation))]
public class PixelRotationAnimation : MonoBehaviour, IPausable
{
	public bool RunOnStart = true;
	public int DegreesBetweenRotationSprites = 30;
	public float RotationSpeed = 360f;
	public int RotationDirection = 1;
	private bool _running;
	private float _rot;
	private PixelRotation _pixelRotation;

	private void Awake()
	{
		_running = RunOnStart;
		_pixelRotation = GetComponent<PixelRotation>();
	}

	private void FixedUpdate()
	{
		if(_running)
		{
			_rot += RotationDirection * RotationSpeed * Time.fixedDeltaTime;
			updateRot();
		}
	}

	public void SetToRotation(float rotation)
	{
		_rot = rotation;
		updateRot();
	}

	void updateRot()
    {
		// Adds half a step, then drops the remainder: with step 30, _rot 44 becomes 59 and then
		// 30, and 46 becomes 61 and then 60.
		int rounded = Mathf.RoundToInt(_rot) + DegreesBetweenRotationSprites/2;
		_pixelRotation.Angle = rounded - rounded % DegreesBetweenRotationSprites;
	}
}
