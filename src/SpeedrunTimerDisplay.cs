/*
 * Shows the saved total gameplay time, refreshing it at start and on every fixed physics step.
 */
using UnityEngine;

public class SpeedrunTimerDisplay : MonoBehaviour
{
	public TimerDisplay Display;
	public RectTransform RectTrans;
	private void Start()
	{
		updateDisplay();
	}
	
	private void FixedUpdate()
	{
		updateDisplay();
	}
	
	private void updateDisplay()
	{
		Display.SetTime(SaveData.GetTotalGameplayTime());
	}
}
