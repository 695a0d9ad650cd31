/*
 * Fades the alpha of the Graphic on this object toward a target over time, leaving its color
 * channels untouched. BeginFade records the current alpha and arms the fade; Update adds frame
 * time and passes it to an easing function picked once in Awake; when time runs out the alpha
 * snaps to the target and FadeCompleteCallback gets the final alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ImageFader : MonoBehaviour, IPausable {

	[System.Serializable]
	public class FadeCompleteDelegate : UnityEvent<float> {}

	public Easing.Flow EasingFlow;
	public Easing.Function EasingFunction;
	public FadeCompleteDelegate FadeCompleteCallback;

	private Graphic _image;
	private Text _text;
	private float _t;
	private float _duration;
	private float _startA;
	private float _targetA;
	private bool _running;

	private Easing.EasingDelegate _easingDelegate;
	
	private void Awake()
	{
		_image = GetComponent<Graphic>();
		
		// Resolved only here, so changing EasingFunction or EasingFlow after Awake has no effect.
		_easingDelegate = Easing.GetFunction(EasingFunction, EasingFlow);
	}

	private void Update()
	{
		if (_running)
		{
			_t += Time.deltaTime;

			// A duration of zero or less finishes on the first Update without an eased step.
			if (_t >= _duration)
			{
				complete();
				return;
			}

			SetAlpha(_easingDelegate(_t, _startA, _targetA - _startA, _duration));
		}
	}

	public void BeginFade(float targetAlpha, float duration)
	{
		_t = 0;
		_duration = duration;
		// Starting from the present alpha lets a new fade interrupt a running one smoothly.
		_startA = _image.color.a;
		_targetA = targetAlpha;
		_running = true;
	}

	public void SetDuration(float duration)
	{
		_duration = duration;
	}

	public void BeginFadeWithPriorDuration(float targetAlpha)
	{
		BeginFade(targetAlpha, _duration);
	}

	public void Reset(float alpha)
	{
		_running = false;
		SetAlpha(alpha);
	}

	public void Complete()
	{
		// Does nothing when idle, so a finished or reset fade never fires the callback again.
		if (_running)
		{
			complete();
		}
	}

	public void SetAlpha(float a)
	{
		Color c = _image.color;
		c.a = a;
		_image.color = c;
	}

	private void complete()
	{
		_running = false;
		SetAlpha(_targetA);

		if (FadeCompleteCallback != null)
		{
			FadeCompleteCallback.Invoke(_image.color.a);
		}
	}
}
