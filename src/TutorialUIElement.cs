/*
 * Base tutorial highlight that activates itself at a given anchored position and size, and leaves
 * fading to UnityEvents wired in the inspector. Hide only starts the fade-out. The object
 * deactivates when OnFadeComplete reports an alpha of exactly zero.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialUIElement : MonoBehaviour
{
	public UnityEvent SetFadeDurationCallback;
	public UnityEvent BeginFadeInCallback;
	public UnityEvent BeginFadeOutCallback;
	
	private RectTransform _rectTransform;

	protected virtual void Awake()
	{
		// Assumes the object carries a RectTransform; the cast throws otherwise.
		_rectTransform = (RectTransform)transform;
	}
	
	public virtual void Show(Vector2 position, Vector2 size)
	{
		gameObject.SetActive(true);
		_rectTransform.anchoredPosition = position;
		_rectTransform.sizeDelta = size;

		if (SetFadeDurationCallback != null)
		{
			// The duration callback runs before the fade-in starts, so the fade can use it.
			SetFadeDurationCallback.Invoke();
		}

		if (BeginFadeInCallback != null)
		{
			BeginFadeInCallback.Invoke();
		}
	}
	
	public virtual void Hide()
	{
		if (BeginFadeOutCallback != null)
		{
			BeginFadeOutCallback.Invoke();
		}
	}
	
	public virtual void OnFadeComplete(float currentAlpha)
	{
		// A completed fade-in leaves the object active; only a finish at alpha zero turns it off.
		if (currentAlpha == 0)
		{
			gameObject.SetActive(false);
		}
	}
}
