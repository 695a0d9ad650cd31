/*
 * Runs a sequence puzzle. Each point reports aura contact here, and a point counts only when it is
 * hit in array order and outside the activation cooldown. If the next point isn't hit within
 * DelayToResetIfIncomplete, all activated points are deactivated. Finishing the sequence sets an
 * optional global switch, which Awake reads back to restore a solved puzzle.
 */
using NaughtyAttributes;
using UnityEngine;

public class AuraSwitchDiagramController : MonoBehaviour, IPausable
{
	public float DelayToResetIfIncomplete = 2f;

	public float CooldownOnPointActivation = 0.1f;

	[ReorderableList]
	public AuraSwitchDiagramPoint[] Points;

	public string GlobalSwitchToSetOnComplete;

	private int _activatedCount;

	private Timer _resetTimer;

	private Timer _cooldown;

	private void Awake()
	{
		_resetTimer = new Timer(DelayToResetIfIncomplete, loops: false, startsImmediately: false, onReset);
		// The cooldown is started and completed at once so that it does not block the first
		// activation.
		_cooldown = new Timer(CooldownOnPointActivation, loops: false, startsImmediately: true);
		_cooldown.complete();
		for (int i = 0; i < Points.Length; i++)
		{
			Points[i].PointActivatedCallback = onPointActivated;
		}
		bool flag = !string.IsNullOrEmpty(GlobalSwitchToSetOnComplete) && GlobalStats.GetSwitchState(GlobalSwitchToSetOnComplete);
		// A solved puzzle starts with every point counted, so onPointActivated rejects all hits
		// and the reset timer never starts.
		if (flag)
		{
			_activatedCount = Points.Length;
		}
		for (int j = 0; j < Points.Length; j++)
		{
			Points[j].Initialize(flag);
		}
	}

	private void FixedUpdate()
	{
		_resetTimer.update();
		_cooldown.update();
	}

	private void onPointActivated(AuraSwitchDiagramPoint point)
	{
		// A point hit out of order or during the cooldown is ignored and does not reset progress.
		if (_activatedCount < Points.Length && _cooldown.Completed && point == Points[_activatedCount])
		{
			_activatedCount++;
			// Progress is passed as a fraction: the second of four points gives 0.5.
			point.ActivatePoint((float)_activatedCount / (float)Points.Length);
			_resetTimer.resetAndStart();
			_cooldown.resetAndStart();
			checkComplete();
		}
	}

	private void checkComplete()
	{
		if (_activatedCount >= Points.Length)
		{
			_resetTimer.Paused = true;
			if (!string.IsNullOrEmpty(GlobalSwitchToSetOnComplete))
			{
				GlobalStats.SetSwitchState(GlobalSwitchToSetOnComplete, state: true);
			}
		}
	}

	private void onReset()
	{
		for (int i = 0; i < _activatedCount; i++)
		{
			Points[i].DeactivatePoint();
		}
		_activatedCount = 0;
	}
}
