/*
 * Turns ObjectToActivate on once at Start, only when every switch in SwitchesRequiredOn is on and
 * every switch in SwitchesRequiredOff is off. A null list counts as met. The object is never
 * turned off here.
 */
using UnityEngine;

public class ActivateObjectIfSwitch : MonoBehaviour, IPausable
{
	public GameObject ObjectToActivate;
	public string[] SwitchesRequiredOn;
	public string[] SwitchesRequiredOff;
	
	void Start()
	{
		bool activateObject = true;
		if (SwitchesRequiredOn != null)
		{
			for (int i = 0; i < SwitchesRequiredOn.Length; i++)
			{
				if (!GlobalStats.GetSwitchState(SwitchesRequiredOn[i]))
				{
					activateObject = false;
					break;
				}
			}
		}
		if (activateObject)
		{
			if (SwitchesRequiredOff != null)
			{
				for (int i = 0; i < SwitchesRequiredOff.Length; i++)
				{
					if (GlobalStats.GetSwitchState(SwitchesRequiredOff[i]))
					{
						activateObject = false;
						break;
					}
				}
			}
			if (activateObject)
			{
				ObjectToActivate.SetActive(true);
			}
		}
	}
}
