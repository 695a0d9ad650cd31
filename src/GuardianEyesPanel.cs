/*
 * Shows and hides the guardian eyes in response to three global events, keeping at most one pooled
 * eyes controller. The two show events retain a controller from either the normal or the no-pause
 * prefab and switch the UI element on. The hide event only fires the close trigger; the element is
 * switched off when the controller reports back through OnHideComplete.
 */
using UnityEngine;

public class GuardianEyesPanel : MonoBehaviour
{
	public const string SHOW_GUARDIAN_EYES_EVENT = "SHOW_GRDN_EYES";
	public const string SHOW_GUARDIAN_EYES_NOPAUSE_EVENT = "SHOW_GRDN_NOPAUS";
	public const string HIDE_GUARDIAN_EYES_EVENT = "HIDE_GRDN_EYES";

	public GameObject EyesUiElement;

	public GuardianEyesController EyesRendererPrefab;
	public GuardianEyesController EyesRendererNoPausePrefab;

	private GuardianEyesController _createdRenderer;

	private void Awake()
	{
		GlobalEvents.Listen(SHOW_GUARDIAN_EYES_EVENT, this, onShowGuardianEyes);
		GlobalEvents.Listen(SHOW_GUARDIAN_EYES_NOPAUSE_EVENT, this, onShowGuardianEyesNoPause);
		GlobalEvents.Listen(HIDE_GUARDIAN_EYES_EVENT, this, onHideGuardianEyes);
	}

	/// <summary>
	/// Clearing the reference lets the next show retain a fresh controller, since the controller
	/// releases itself to the pool right after calling this.
	/// </summary>
	private void OnHideComplete()
	{
		_createdRenderer = null;
		EyesUiElement.gameObject.SetActive(false);
	}

	private void onShowGuardianEyes(EventNotifier.Event e)
	{
		showEyes(EyesRendererPrefab);
	}

	private void onShowGuardianEyesNoPause(EventNotifier.Event e)
	{
		showEyes(EyesRendererNoPausePrefab);
	}

	private void showEyes(GuardianEyesController eyesPrefab)
	{
		// An existing controller is reused whichever prefab the new event asks for.
		if (_createdRenderer == null)
		{
			_createdRenderer = eyesPrefab.PooledRetain(Vector3.zero);
		}
		// The callback is set on every show so a reused controller still reports back to this
		// panel.
		_createdRenderer.OnHideCallback = OnHideComplete;
		EyesUiElement.gameObject.SetActive(true);
	}

	private void onHideGuardianEyes(EventNotifier.Event e)
	{
		if (_createdRenderer != null)
		{
			_createdRenderer.SetCloseTrigger();
		}
	}
}
