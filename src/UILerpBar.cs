/*
 * Eases a UI bar's fill toward a target percent by a fixed amount per physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILerpBar : MonoBehaviour, IPausable
{
	public UIBar Bar;

	public float LerpSpeed = 0.25f;

	public float InitialPercent;

	private float _percent;

	private float _targetPercent;

	/// <summary>
	/// Until FillToPercent is called the target stays 0, so the bar eases down from InitialPercent.
	/// </summary>
	private void Start()
	{
		_percent = InitialPercent;
		Bar.FillPercent(_percent);
	}

	private void FixedUpdate()
	{
		// LerpSpeed is a per-second rate; 0.25 with a 0.02 step gives 0.005 per tick.
		_percent = _percent.Approach(_targetPercent, LerpSpeed * Time.fixedDeltaTime);
		Bar.FillPercent(_percent);
	}

	public void FillToPercent(float percent)
	{
		_targetPercent = percent;
	}

	public void ChangeSpeed(float newSpeed)
	{
		LerpSpeed = newSpeed;
	}
}
