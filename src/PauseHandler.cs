using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Disables the IPausable components on this object and its children while any pause layer holds
/// it, and re-enables the ones it disabled when the last layer is released. Layers come from the
/// global PAUSE/RESUME events and from ManualPause/ManualResume (rooms outside the centred one).
/// </summary>
public class PauseHandler : MonoBehaviour
{
	private uint _pausedLayers;
	private List<Behaviour> _disabled = new List<Behaviour>();

	private void Awake()
	{
		GlobalEvents.Listen(PauseEvent.NAME, this, e => ManualPause(((PauseEvent)e).PauseGroup));
		GlobalEvents.Listen(ResumeEvent.NAME, this, e => ManualResume(((ResumeEvent)e).PauseGroup));
	}

	public void ManualPause(PauseController.PauseGroup group)
	{
		bool wasZero = _pausedLayers == 0;
		_pausedLayers += (uint)group;
		if (!wasZero)
			return;
		foreach (IPausable pausable in GetComponentsInChildren<IPausable>())
		{
			Behaviour b = pausable as Behaviour;
			if (b != null && b.enabled)
			{
				b.enabled = false;
				_disabled.Add(b);
			}
		}
	}

	public void ManualResume(PauseController.PauseGroup group)
	{
		if (_pausedLayers == 0)
			return;
		_pausedLayers = _pausedLayers.Approach(0, (uint)group);
		if (_pausedLayers != 0)
			return;
		foreach (Behaviour b in _disabled)
		{
			if (b != null)
				b.enabled = true;
		}
		_disabled.Clear();
	}
}
