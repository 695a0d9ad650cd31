/*
 * Base for input prompts: subclasses redraw themselves for ActionName in the given input mode.
 */
using UnityEngine;

public abstract class ControlsVisual : MonoBehaviour
{
	public string ActionName = "Confirm";

	public abstract void Configure(bool usingController);
}
