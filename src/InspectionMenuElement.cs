/*
 * Base for entries that a menu shows, hides and navigates between. Subclasses supply the info text
 * and the validity test. Each element stores four neighbour links, an info-panel offset and edge,
 * and a cursor style name. Focus and unfocus are forwarded through callbacks that the owning menu
 * assigns.
 */
using UnityEngine;
using UnityEngine.UI;

using NaughtyAttributes;

public abstract class InspectionMenuElement : MonoBehaviour {

	/// <summary>
	/// Always true, so HideIf keeps the four manual neighbour fields below hidden in the inspector
	/// through UsingUnityNav.
	/// </summary>
	const bool USE_UNITY_NAV = true;

	[HideIf("UsingUnityNav")]
	public InspectionMenuElement NavLeftDestination;

	[HideIf("UsingUnityNav")]
	public InspectionMenuElement NavRightDestination;

	[HideIf("UsingUnityNav")]
	public InspectionMenuElement NavDownDestination;

	[HideIf("UsingUnityNav")]
	public InspectionMenuElement NavUpDestination;

	public Vector2 InfoVisualizerOffset;
	public RectTransform.Edge InfoVisualizerPosition;


	public delegate void FocusedDelegate(InspectionMenuElement element);
	public FocusedDelegate OnFocusedCallback;
	public FocusedDelegate OnUnfocusedCallback;

	public string CursorStyle;

	public GameObject ElementRoot;

	public abstract InspectionMenu.ElementInfo GetElementInfo();
	public abstract bool IsValid();

	private RectTransform _rectTransform;

	public bool UsingUnityNav() {
		return USE_UNITY_NAV;
	}

	public virtual void Show() {
		if (ElementRoot != null) {
			ElementRoot.SetActive(true);
		}
		else {
			gameObject.SetActive(true);
		}
	}

	public virtual void Hide() {
		if (ElementRoot != null) {
			ElementRoot.SetActive(false);
		}
		else {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Direction codes are 0 right, 1 up, 2 left and 3 down; any other value falls back to the
	/// right link.
	/// </summary>
	public InspectionMenuElement GetDestination(int dir) {
		switch (dir) {
			case 1:
				return NavUpDestination;
			case 2:
				return NavLeftDestination;
			case 3:
				return NavDownDestination;
			case 0:
			default:
				return NavRightDestination;
		}
	}

	public RectTransform GetRectTransform() {
		if (_rectTransform == null) {
			_rectTransform = transform as RectTransform;
		}

		return _rectTransform;
	}

	public void OnFocused() {
		if (OnFocusedCallback != null) {
			OnFocusedCallback(this);
		}
	}

	public void OnUnfocused() {
		if (OnUnfocusedCallback != null) {
			OnUnfocusedCallback(this);
		}
	}
}
