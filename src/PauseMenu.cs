/*
 * Opens the pause panel in two cases: when a PAUSE event matches this menu's group exactly and
 * carries one of its tags, or when either tutorial pause event fires. It closes the panel on a
 * RESUME of the same group. It also shows and hides the picture-in-picture panel in response to
 * the enable and disable events. The tag stored on the panel selects which content it presents.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class PauseMenu : MonoBehaviour {
	public PauseMenuController PausePanel;
	public GameObject PipPanel;
	public PauseController.PauseGroup PauseGroup;
	public List<string> PauseTags;

    public string TutorialPause = "TUTORIAL_PAUSE";
    public string TutorialPauseAlt = "TUTORIAL_PAUSE_ALT";

    public const string OPTIONS_TAG = "opt";

	// Disabling the pip ui prevents cyclic updates
	// if a subtutorial uses the pip ui system
	private const string DISABLE_PIP_UI = "DISABLE_PIP_UI";
	private const string ENABLE_PIP_UI = "ENABLE_PIP_UI";

	void Awake() {
		GlobalEvents.Listen("PAUSE", this, onPause);
		GlobalEvents.Listen("RESUME", this, onResume);
        // An empty event name leaves that tutorial entry point unregistered.
        if (!TutorialPause.IsEmpty()) {
            GlobalEvents.Listen(TutorialPause, this, openPauseDefaultMenu);
        }
        if (!TutorialPauseAlt.IsEmpty()) {
            GlobalEvents.Listen(TutorialPauseAlt, this, openPauseAltMenu);
        }
        GlobalEvents.Listen(DISABLE_PIP_UI, this, onDisablePipUI);
		GlobalEvents.Listen(ENABLE_PIP_UI, this, onEnablePipUI);
	}

	void onPause(EventNotifier.Event e) {
		PauseEvent pe = e as PauseEvent;
		// Unlike PauseListener, the group must be equal to PauseGroup, not merely contain its
		// bits.
		if (pe.PauseGroup == PauseGroup && PauseTags.Contains(pe.Tag)) {
			openPauseMenu(pe.Tag);
		}
	}

	void onResume(EventNotifier.Event e) {
		ResumeEvent re = e as ResumeEvent;
		// Only an open panel is closed. The resume tag is not checked, so any resume of this group
		// closes it.
		if (PausePanel.gameObject.activeInHierarchy && re.PauseGroup == PauseGroup) {
			closePauseMenu(null);
		}
	}

	void openPauseDefaultMenu(EventNotifier.Event e) {
		openPauseMenu("def");
	}

	void openPauseAltMenu(EventNotifier.Event e) {
		openPauseMenu("alt");
	}

	void openPauseMenu(string tag) {
		// While a cutscene is on and the map menu is in its Cutscene display mode, every request
		// opens the options view instead of the requested tag.
		tag = (GlobalStats.globstats.cutscene_is_ON && GameHudScreen.Instance.MapMenu.CurrentDisplayMode == MapMenuController.DisplayMode.Cutscene) ? OPTIONS_TAG : tag;
		PausePanel.gameObject.SetActive(true);
		PausePanel.CurrentPauseTag = tag;
		PausePanel.Show();
	}

	/// <summary>
	/// The event argument is unused, which is why onResume passes null.
	/// </summary>
	void closePauseMenu(EventNotifier.Event e) {
		PausePanel.gameObject.SetActive(false);
	}

	void onDisablePipUI(EventNotifier.Event e) {
		PipPanel.SetActive(false);
	}

	void onEnablePipUI(EventNotifier.Event e) {
		PipPanel.SetActive(true);
	}
}
