/*
 * Fires the close animation trigger. When told the hide is done, it notifies the registered
 * callback and then releases itself back to the pool.
 */
using UnityEngine;

public class GuardianEyesController : MonoBehaviour
{
	public delegate void OnHideDelegate();

	private const string CLOSE_EYES_TRIGGER = "Close";

	public Animator Animator;

	public OnHideDelegate OnHideCallback;

	public void SetCloseTrigger()
	{
		Animator.SetTrigger(CLOSE_EYES_TRIGGER);
	}

	public void OnHideComplete()
	{
		if (OnHideCallback != null)
		{
			OnHideCallback();
		}
		this.PooledRelease();
	}
}
