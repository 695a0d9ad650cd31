/*
 * One node of an aura switch sequence. It reports matching aura contact through
 * PointActivatedCallback and leaves the controller to decide whether the contact counts.
 * ActivatePoint, Initialize and DeactivatePoint toggle its detector, fire its UnityEvents and
 * mirror its state into an optional global switch.
 */
using UnityEngine;
using UnityEngine.Events;

public class AuraSwitchDiagramPoint : MonoBehaviour, IPausable
{
	public delegate void PointActivatedDelegate(AuraSwitchDiagramPoint point);

	public NPCID.Affinity[] AffectedByAffinities;

	public AudioClip PointActivatedSfx;

	public float PointActivatedSfxVolume;

	public Vector2 PointActivatedSfxPitchRange;

	public GameObject AuraDetector;

	public UnityEvent OnActivate;

	public UnityEvent OnDeactivate;

	public string GlobalSwitchWhenActivated;

	public PointActivatedDelegate PointActivatedCallback;

	public void ActivatePoint(float percentComplete)
	{
		if (PointActivatedSfx != null)
		{
			// Pitch moves linearly through PointActivatedSfxPitchRange with progress: a range of
			// 0.8 to 1.2 at 0.5 gives 1.0.
			AudioSfxController.PlayClipAtPoint(PointActivatedSfx, base.transform.position, PointActivatedSfxVolume, PointActivatedSfxPitchRange.x + (PointActivatedSfxPitchRange.y - PointActivatedSfxPitchRange.x) * percentComplete);
		}
		if (OnActivate != null)
		{
			OnActivate.Invoke();
		}
		if (AuraDetector != null)
		{
			AuraDetector.SetActive(value: false);
		}
		if (!string.IsNullOrEmpty(GlobalSwitchWhenActivated))
		{
			GlobalStats.SetSwitchState(GlobalSwitchWhenActivated, state: true);
		}
	}

	public void Initialize(bool activated)
	{
		// Restores a saved state without sound. Unlike ActivatePoint, it also writes false to the
		// global switch when the point is not activated.
		if (activated && OnActivate != null)
		{
			OnActivate.Invoke();
		}
		if (AuraDetector != null)
		{
			AuraDetector.SetActive(!activated);
		}
		if (!string.IsNullOrEmpty(GlobalSwitchWhenActivated))
		{
			GlobalStats.SetSwitchState(GlobalSwitchWhenActivated, activated);
		}
	}

	public void DeactivatePoint()
	{
		if (OnDeactivate != null)
		{
			OnDeactivate.Invoke();
		}
		if (AuraDetector != null)
		{
			AuraDetector.SetActive(value: true);
		}
		if (!string.IsNullOrEmpty(GlobalSwitchWhenActivated))
		{
			GlobalStats.SetSwitchState(GlobalSwitchWhenActivated, state: false);
		}
	}

	private void OnTriggerStay2D(Collider2D target)
	{
		onTriggerHelper(target);
	}

	private void OnTriggerEnter2D(Collider2D target)
	{
		onTriggerHelper(target);
	}

	private void onTriggerHelper(Collider2D target)
	{
		// Unity still sends trigger messages to disabled components, so the enabled state is
		// checked here.
		if (base.enabled)
		{
			NPCID component = target.GetComponent<NPCID>();
			if (component != null && affected(component.DamageAffinity) && PointActivatedCallback != null)
			{
				PointActivatedCallback(this);
			}
		}
	}

	private bool affected(NPCID.Affinity affinity)
	{
		for (int i = 0; i < AffectedByAffinities.Length; i++)
		{
			if (affinity == AffectedByAffinities[i])
			{
				return true;
			}
		}
		return false;
	}
}
