/*
 * Reconfigures every listed ControlsVisual at start and again whenever the player switches between
 * controller and keyboard. The input mode is polled every physics step.
 */
using UnityEngine;

public class ControlsTextUpdater : MonoBehaviour, IPausable
{
	public ControlsVisual[] InstructionsText;

	private bool _usingController;

	private void Start()
	{
		_usingController = InputHelper.IsUsingController;
		configureInstructions();
	}

	private void FixedUpdate()
	{
		bool isUsingController = InputHelper.IsUsingController;
		// Only a change of mode reconfigures the visuals.
		if (isUsingController != _usingController)
		{
			_usingController = isUsingController;
			configureInstructions();
		}
	}

	private void configureInstructions()
	{
		for (int i = 0; i < InstructionsText.Length; i++)
		{
			InstructionsText[i].Configure(_usingController);
		}
	}
}
