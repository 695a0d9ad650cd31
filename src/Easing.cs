using UnityEngine;

/// <summary>
/// Easing curves in the (t, b, c, d) form: time, start value, change, duration. Each returns b at
/// t = 0 and b + c at t = d.
/// </summary>
public static class Easing {

	public enum Flow {
		In,
		Out,
		InOut
	}

	/// <summary>
	/// Linear comes first, so an unset Function field eases linearly whatever its Flow.
	/// </summary>
	public enum Function {
		Linear,
		Quadratic,
		Sine
	}

	public delegate float EasingDelegate(float t, float b, float c, float d);

	public static EasingDelegate GetFunction(Function function, Flow flow) {
		switch (function) {
			case Function.Quadratic:
				return flow == Flow.In ? QuadEaseIn : flow == Flow.Out ? QuadEaseOut : QuadEaseInOut;
			case Function.Sine:
				return flow == Flow.In ? SineEaseIn : flow == Flow.Out ? SineEaseOut : SineEaseInOut;
			default:
				return Linear;
		}
	}

	public static float Linear(float t, float b, float c, float d) {
		return c * t / d + b;
	}

	public static float QuadEaseIn(float t, float b, float c, float d) {
		t /= d;
		return c * t * t + b;
	}

	public static float QuadEaseOut(float t, float b, float c, float d) {
		t /= d;
		return -c * t * (t - 2f) + b;
	}

	public static float QuadEaseInOut(float t, float b, float c, float d) {
		t /= d / 2f;
		if (t < 1f) {
			return c / 2f * t * t + b;
		}
		t -= 1f;
		return -c / 2f * (t * (t - 2f) - 1f) + b;
	}

	public static float SineEaseIn(float t, float b, float c, float d) {
		return -c * Mathf.Cos(t / d * (Mathf.PI / 2f)) + c + b;
	}

	public static float SineEaseOut(float t, float b, float c, float d) {
		return c * Mathf.Sin(t / d * (Mathf.PI / 2f)) + b;
	}

	public static float SineEaseInOut(float t, float b, float c, float d) {
		return -c / 2f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b;
	}
}
