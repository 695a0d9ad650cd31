// Part of the start: a short text view of the screen, as a player would see it: the open screens (the ScreenState
// stack), the selected item and the texts shown.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class ScreenView
{
	public static string Describe()
	{
		var screens = new List<ScreenState>();
		foreach (ScreenState root in Object.FindObjectsOfType<ScreenState>().Where(s => s.ParentScreen == null))
			for (ScreenState s = root; s != null; s = s.ChildScreen) screens.Add(s);
		// What the player sees selected: where the top open screen's navigation keeps its indicator.
		GamepadUINavigation nav = screens.Count == 0 ? null : screens[screens.Count - 1].GamepadNav;
		Selectable selected = nav == null || nav.Current == null || !nav.Current.gameObject.activeInHierarchy ? null : nav.Current;
		string label = selected == null ? null : Texts(selected.GetComponentsInChildren<Graphic>()).FirstOrDefault();
		return "-- frame " + Time.frameCount + " --\n" +
			"Screens: " + string.Join(" > ", screens.Select(s => s.name)) + "\n" +
			"Selected: " + (selected == null ? "none" : label ?? selected.name) + "\n" +
			"Texts: " + string.Join(" | ", Texts(Object.FindObjectsOfType<Graphic>()));
	}

	static IEnumerable<string> Texts(IEnumerable<Graphic> graphics)
	{
		return graphics.Where(Shown).Select(Text).Where(t => !string.IsNullOrEmpty(t));
	}

	static string Text(Graphic g) { return g is TMP_Text t ? t.text : g is Text u ? u.text : null; }

	static bool Shown(Graphic g)
	{
		return g.isActiveAndEnabled && g.color.a > 0f && !g.GetComponentsInParent<CanvasGroup>().Any(c => c.alpha <= 0f);
	}
}
