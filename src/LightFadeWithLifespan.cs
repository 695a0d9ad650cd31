/*
 * Drives a light's intensity from a sibling LifespanLimiter's elapsed time: the first half of the
 * lifespan eases up from zero to the intensity the light had in Awake, and the second half uses
 * the out easing with time restarted at the midpoint.
 */
using UnityEngine;

public class LightFadeWithLifespan : MonoBehaviour, IPausable {

	public new Light Light;
	public LifespanLimiter Lifespan;

	public Easing.Flow EasingInFlow;
	public Easing.Flow EasingOutFlow;
	public Easing.Function EasingFunction;

	private Easing.EasingDelegate _easingInDelegate;
	private Easing.EasingDelegate _easingOutDelegate;
	private float _peakIntensity;

	private void Awake()
	{
		_peakIntensity = Light.intensity;

		_easingInDelegate = Easing.GetFunction(EasingFunction, EasingInFlow);
		_easingOutDelegate = Easing.GetFunction(EasingFunction, EasingOutFlow);
	}

	private void FixedUpdate()
	{
		float t = Mathf.Max(0, Lifespan.Lifespan - Lifespan.TimeRemaining);
		float halfLifespan = Lifespan.Lifespan / 2;

		// E.g. Lifespan 2 with 0.5 remaining gives t 1.5, past the midpoint 1, so the out curve
		// gets t 0.5.
		if (t > halfLifespan)
		{
			t = Mathf.Max(0, t - halfLifespan);
			Light.intensity = _easingOutDelegate(t, _peakIntensity, 0, halfLifespan);
		}
		else
		{
			Light.intensity = _easingInDelegate(t, 0, _peakIntensity, halfLifespan);
		}
	}

	private void OnReturnToPool()
	{
		// Lets a reused object start again from the Awake intensity.
		Light.intensity = _peakIntensity;
	}
}
