/*
 * Reads pause input each fixed step and asks PauseController to pause, or to resume if
 * HandlesResumes is set. It uses the default tag, or the alt tag when only the alternate button is
 * down. It records the tags of user and tutorial pauses raised elsewhere and sends nothing while
 * any of them is open. Input is ignored during a short start-up delay, permanently after
 * PREVENT_PAUSE, and briefly after the application regains focus. Losing focus or a game
 * interruption can also trigger a user pause with the options tag.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class SimplePauser : MonoBehaviour
{
    public bool PauseOnLoseFocus = true;
    public bool HandlesResumes;
    public float InitialDelayToAllowPauses = 0.1f;

    public const string DEFAULT_TAG = "def";
    public const string ALT_TAG = "alt";

    public const string STOP_PAUSING_EVENT = "PREVENT_PAUSE";

    private List<string> _otherPausedTags;
    private bool _sendingPause;
    private bool _dontPause;
    private float _initialDelayT;
    private Timer _cameBackFromUnfocus;

    private const float CAME_BACK_FROM_UNFOCUS_DELAY = 0.2f;

    public bool WaitingFromUnfocus {
        get => !_cameBackFromUnfocus.Completed;
	}

    void Start()
    {
        _otherPausedTags = new List<string>(1);
        _initialDelayT = InitialDelayToAllowPauses;
        _cameBackFromUnfocus = new Timer(CAME_BACK_FROM_UNFOCUS_DELAY);
        // The timer starts out completed, so input is not blocked until the first focus change.
        _cameBackFromUnfocus.complete();

		GlobalEvents.Listen(STOP_PAUSING_EVENT, this, onStopPausing);
		GlobalEvents.Listen("PAUSE", this, onPause);
        GlobalEvents.Listen("RESUME", this, onResume);
        GlobalEvents.Listen(OptionsInitializer.GAME_INTERRUPTED_EVENT, this, onGameInterrupted);
    }

    void FixedUpdate()
    {
        if (_initialDelayT > 0) {
            _initialDelayT -= Time.fixedDeltaTime;
            return;
        }

        // The unfocus timer only advances past this point, so it stays frozen while other pauses
        // are open.
        if (_dontPause || _otherPausedTags.Count > 0) {
            return;
        }

        _cameBackFromUnfocus.update();
        if (!_cameBackFromUnfocus.Completed) {
            return;
        }

        bool canPause = InputHelper.Pause;
		bool canPauseAlt = InputHelper.PauseAlt;

        if (canPause || canPauseAlt) {
            // Pause events raised during these calls are marked as this object's own, so onPause
            // and onResume do not record them as other pauses.
            _sendingPause = true;
            if (!PauseController.UserPaused) {
                PauseController.UserPause(canPause ? DEFAULT_TAG : ALT_TAG);
            } else if (HandlesResumes) {
                PauseController.UserResume(canPause ? DEFAULT_TAG : ALT_TAG);
            }
            _sendingPause = false;
        }
    }

	private void onStopPausing(EventNotifier.Event e) {
		// Once set, this class never clears the flag, so input and focus pauses stop for good.
		_dontPause = true;
	}

	void onPause(EventNotifier.Event e) {
        if (_sendingPause) {
            return;
        }

        PauseEvent pe = e as PauseEvent;
        if (pe.PauseGroup == PauseController.PauseGroup.UserPause ||
                pe.PauseGroup == PauseController.PauseGroup.TutorialOverlay) {
            _otherPausedTags.Add(pe.Tag);
        }
    }

    void onResume(EventNotifier.Event e) {
        if (_sendingPause) {
            return;
        }

        ResumeEvent re = e as ResumeEvent;
        if (re.PauseGroup == PauseController.PauseGroup.UserPause ||
                re.PauseGroup == PauseController.PauseGroup.TutorialOverlay) {
            // List.Remove drops only the first match, so a tag recorded twice needs two resumes.
            _otherPausedTags.Remove(re.Tag);
        }
    }

    void OnApplicationPause(bool pause) {
        if (pause && PauseOnLoseFocus && !PauseController.UserPaused && !_dontPause) {
            // The null check covers a call that arrives before Start has run.
            if (_otherPausedTags == null || _otherPausedTags.Count == 0) {
                // PlayerPrefs returns 0 when the key is missing, so focus pauses happen unless
                // this setting is stored as nonzero.
                if (PlayerPrefs.GetInt("UNFOCUS", 0) == 0) {
                    _sendingPause = true;
                    // This is the same string as PauseMenu.OPTIONS_TAG.
                    PauseController.UserPause("opt");
                    _sendingPause = false;
                }
            }
        }

        // Runs on every application pause or resume, so input waits CAME_BACK_FROM_UNFOCUS_DELAY
        // after focus returns.
        if (_cameBackFromUnfocus != null) {
            _cameBackFromUnfocus.resetAndStart();
        }
    }

    void onGameInterrupted(EventNotifier.Event e) {
        // A game interruption is handled exactly like the application losing focus.
        OnApplicationPause(true);
    }
}
