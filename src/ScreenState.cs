/*
 * Manages a stack of UI screens held as nested GameObjects. Each ScreenState can push a child
 * prefab from Resources/ScreenStates under its own transform, replace itself with a new screen, or
 * pop back to its parent. While a child is open, the parent's GamepadUINavigation is disabled and,
 * if childDisablesCanvas is set, its canvas is hidden; popping reverses both. The parent is found
 * from the transform hierarchy. Only one child is tracked, and assigning a new ChildScreen
 * destroys the previous one.
 */
using System.Linq;
using UnityEngine;

public class ScreenState : MonoBehaviour, IPausable
{
	[SerializeField] private bool childDisablesCanvas = true;
	[SerializeField] private bool popOnGamepadStart = true;

	protected Canvas canvas;
	protected ScreenState _childScreen;
	private ScreenState _parentScreen;
	private GamepadUINavigation _gamepadNav;

	public virtual ScreenState ChildScreen
	{
		get { return _childScreen; }
		set
		{
			if (_childScreen != null)
				Destroy(_childScreen.gameObject);
			_childScreen = value;
		}
	}

	public ScreenState ParentScreen
	{
		get
		{
			// Cached on first access; a root screen, meaning no parent or a parent without
			// ScreenState, yields null and is looked up again each time.
			if (_parentScreen == null)
				_parentScreen = transform.parent == null ? null : transform.parent.GetComponent<ScreenState>();
			return _parentScreen;
		}
	}

	public GamepadUINavigation GamepadNav
	{
		get
		{
			if (_gamepadNav == null)
				_gamepadNav = GetComponent<GamepadUINavigation>();
			return _gamepadNav;
		}
	}

	protected virtual void Awake()
	{
		canvas = GetComponentInChildren<Canvas>();
	}

	public virtual ScreenState PushScreen(string screen, GameObject prefab = null)
	{
		if (prefab == null)
			prefab = Resources.Load("ScreenStates/" + screen) as GameObject;

		if (prefab != null && prefab.GetComponent<ScreenState>() == null)
		{
			Debug.LogError(string.Format("The loaded ScreenState ({0}) doesnt have a ScreenState behaviour. This is needed for any UI ScreenState!", screen));
			return null;	
		}
		

		if (prefab != null)
		{
			if (GamepadNav != null)
				GamepadNav.enabled = false;

			int parentSortingOrder = canvas == null ? 0 : canvas.sortingOrder;
			if (childDisablesCanvas && canvas != null)
				canvas.gameObject.SetActive(false);	

			var newPage = Instantiate(prefab);
			newPage.name = screen;
			newPage.transform.SetParent(transform, false);
			// The pushed prefab must contain a Canvas, since its sorting order is set without a
			// check.
			var childCanvas = newPage.GetComponentInChildren<Canvas>();
			// A child order in 0–99 is treated as relative and placed just above the parent; other
			// values are added as offsets. For example, parent 5 with child 10 gives 6, and with
			// child 200 gives 205.
			childCanvas.sortingOrder = ((childCanvas.sortingOrder >= 0 && childCanvas.sortingOrder < 100) ? parentSortingOrder + 1 : parentSortingOrder + childCanvas.sortingOrder);

			// Assigning through the setter destroys any previously pushed child.
			ChildScreen = newPage.GetComponent<ScreenState>();
			return newPage.GetComponent<ScreenState>();
		}
		else
			Debug.LogError(string.Format("No screen resource found with name {0}. Either put it in the Resources/ScreenStates folder, or ensure the name was correct.", screen));

		return null;
	}

	public void PushScreenUI(string screen)
	{
		PushScreen(screen);
	}

	public ScreenState ReplaceWithScreen(string screen)
	{
		var prefab = Resources.Load("ScreenStates/" + screen) as GameObject;

		if (prefab != null && prefab.GetComponent<ScreenState>() == null)
		{
			Debug.LogError(string.Format("The loaded ScreenState ({0}) doesnt have a ScreenState behaviour. This is needed for any UI ScreenState!", screen));
			return null;	
		}
		

		if (prefab != null)
		{
			var newPage = Instantiate(prefab);
			newPage.name = screen;
			// Without a parent screen, the replacement stays at the scene root; it gets no sorting
			// adjustment and disables nothing.
			if (ParentScreen != null)
				newPage.transform.SetParent(ParentScreen.transform, false);
			
			Destroy(gameObject);

			return newPage.GetComponent<ScreenState>();			
		}
		else
			Debug.LogError(string.Format("No screen resource found with name {0}. Either put it in the Resources/ScreenStates folder, or ensure the name was correct.", screen));

		return null;
	}

	public virtual void PopScreen()
	{
		if (ParentScreen == null)
			Debug.LogWarning(string.Format("{0} can't pop screen because it is the root screen!", name));
		else
		{
			// Setting null makes the parent's setter call Destroy on this object. The parent then
			// shows its canvas and navigation again.
			ParentScreen.ChildScreen = null;
			ParentScreen.OnChildScreenPopped();
			Destroy(gameObject);
		}
	}

	private void OnChildScreenPopped()
	{
		if (childDisablesCanvas && canvas != null)
			canvas.gameObject.SetActive(true);
		
		if (GamepadNav != null)
			GamepadNav.enabled = true;
	}

	// Custom override classes should always call base when overriding
	public virtual void OnGamepadCancel()
	{
		// Cancel behaves like Start, so a screen with an open child ignores both.
		OnGamepadStart();
	}

	public virtual void OnGamepadStart()
	{
		if (popOnGamepadStart && ChildScreen == null)
			PopScreen();
	}

	public static ScreenState FindScreenState(string screenStateName)
	{
		// Only active ScreenStates are searched, by GameObject name; the first match wins, or null
		// if none matches.
		return FindObjectsOfType<ScreenState>().FirstOrDefault(s => s.name == screenStateName);
	}
}
