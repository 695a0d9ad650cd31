/*
 * Shows a popup when a PAUSE event's group equals PauseGroup and its tag is listed. It hides the
 * popup on any RESUME of that group while it is open. The panel must have a MenuController
 * component.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class SimplePausePopup : MonoBehaviour
{
    public GameObject PausePanel;
    public PauseController.PauseGroup PauseGroup;
    public List<string> PauseTags;

    void Awake() {
        GlobalEvents.Listen("PAUSE", this, onPause);
        GlobalEvents.Listen("RESUME", this, onResume);
    }

    void onPause(EventNotifier.Event e) {
        PauseEvent pe = e as PauseEvent;
        if (pe.PauseGroup == PauseGroup && PauseTags.Contains(pe.Tag)) {
            PausePanel.gameObject.SetActive(true);
            PausePanel.GetComponent<MenuController>().Show();
        }
    }

    public void onResume(EventNotifier.Event e) {
        ResumeEvent re = e as ResumeEvent;
        if (PausePanel.gameObject.activeInHierarchy && re.PauseGroup == PauseGroup) {
            // Hide runs while the panel is still active, before the panel is deactivated.
            PausePanel.GetComponent<MenuController>().Hide();
            PausePanel.gameObject.SetActive(false);
        }
    }
}
