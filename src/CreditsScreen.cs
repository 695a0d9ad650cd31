/*
 * Runs a staged credits sequence: a delay, a backdrop fade-in, a linear scroll of the credits
 * panel to FinalYPos, a pause and a fade-out. In the game-complete style only, an in-memoriam fade
 * in, hold and fade out follows, and then a final delay. One Timer is shared by every stage, with
 * advanceStage as its callback. enterStage swaps the per-tick update delegate and resets the
 * timer's duration. The restart is deferred through _needsStart to the next FixedUpdate. At the
 * end, the main-menu style pops itself and the game-complete style pushes the completion screen on
 * the HUD.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreen : ScreenState
{
    /// <summary>
    /// Anchored Y where the scroll ends; the Scroll stage gets its duration from the distance to
    /// this value divided by ScrollSpeed.
    /// </summary>
    public float FinalYPos = 2000f;
    public float InitialDelay = 1f;
    public float FadeInTime = 1f;
    /// <summary>
    /// Anchored units per second; because the duration is derived from it, the panel moves at this
    /// rate regardless of distance.
    /// </summary>
    public float ScrollSpeed = 10f;
    /// <summary>
    /// While confirm is held the timer is fed this multiple of the fixed step, so every stage, not
    /// only the scroll, plays faster.
    /// </summary>
    public float SpeedConfirmMult = 2f;
    public float ScrollOverDelay = 2f;
    public float FadeOutDuration = 2f;

    public RectTransform ScrollViewParent;
    public Image BackdropImage;
    public CanvasGroup FadeGroup;
    public Style CreditsStyle;

    /// <summary>
    /// Inspector-only visibility: these fields show when IsGameComplete is true, and enterStage
    /// skips the stages using them for other styles.
    /// </summary>
    [ShowIf("IsGameComplete")]
    public CanvasGroup InMemoriamFadeGroup;
    [ShowIf("IsGameComplete")]
    public float InMemoriamFadeIn = 1f;
    [ShowIf("IsGameComplete")]
    public float InMemoriamStayDuration = 3f;
    [ShowIf("IsGameComplete")]
    public float InMemoriamFadeOut = 1f;

    public float FinalDelay = 1f;
    
    /// <summary>
    /// Start value for the scroll interpolation, captured in Awake before anything moves the panel.
    /// </summary>
    private float _initialYPos;
    private Stage _currentStage;
    private Timer _currentStageTimer;

    private UpdateDelegate _update;

    /// <summary>
    /// Set by enterStage so the new stage's timer is started at the top of the next FixedUpdate
    /// rather than inside the timer's own callback; cleared at NumStages so nothing restarts after
    /// the end.
    /// </summary>
    private bool _needsStart;
    private bool _closing;

    public bool IsGameComplete()
    {
        return CreditsStyle == Style.GameComplete;
    }
    
    protected override void Awake()
    {
        base.Awake();
        // The 1-second duration is replaced by reset in each enterStage; advanceStage is the
        // callback that chains one stage into the next.
        _currentStageTimer = new Timer(1f, false, false, advanceStage);
        _currentStage = Stage.InitialDelay;
        _initialYPos = ScrollViewParent.anchoredPosition.y;
        enterStage(Stage.InitialDelay);
    }

    private void FixedUpdate()
    {
        // Starting the timer here applies the duration set by the most recent enterStage.
        if (_needsStart)
        {
            _needsStart = false;
            _currentStageTimer.resetAndStart();
        }
        
        // Confirm wins over cancel. While cancel alone is held the timer is not updated, so the
        // current stage freezes, but the update delegate below still runs.
        bool confirmHeld = GamepadNav.enabled && InputHelper.ConfirmHeld;
        bool cancelHeld = !confirmHeld && GamepadNav.enabled && InputHelper.CancelHeld;

        if (!cancelHeld)
        {
            if (!confirmHeld)
            {
                _currentStageTimer.updateSpecific(Time.fixedDeltaTime);
            }
            else
            {
                _currentStageTimer.updateSpecific(SpeedConfirmMult * Time.fixedDeltaTime);
            }
        }

        // Pause skips ahead in the main-menu style: setting ScrollOverDelay and then advancing
        // enters FadeOut directly. The ScrollOverDelay case never runs, so the panel is not
        // snapped to FinalYPos.
        if (CreditsStyle == Style.MainMenu && _currentStage < Stage.ScrollOverDelay && InputHelper.Pause)
        {
            _currentStage = Stage.ScrollOverDelay;
            advanceStage();
        }
        
        if (_update != null)
        {
            _update();
        }
    }

    private void advanceStage()
    {
        // Relies on enum order; advancing from FinalDelay yields NumStages, the terminal case.
        enterStage(_currentStage + 1);
    }
    
    private void enterStage(Stage stage)
    {
        _currentStage = stage;
        _needsStart = true;
        switch (stage)
        {
            case Stage.InitialDelay:
            {
                _update = updateDelay;
                _currentStageTimer.reset(InitialDelay);
                break;
            }
            case Stage.FadeIn:
            {
                _update = updateFadeIn;
                _currentStageTimer.reset(FadeInTime);
                break;
            }
            case Stage.Scroll:
            {
                // In the game-complete style this makes the backdrop image fully opaque before
                // scrolling starts.
                updateBackdropAlpha(1f);
                _update = updateScroll;
                // Example: panel at Y 0, FinalYPos 2000, ScrollSpeed 10 gives a 200-second scroll,
                // or 100 seconds with confirm held and a multiplier of 2.
                _currentStageTimer.reset((FinalYPos - ScrollViewParent.anchoredPosition.y) / ScrollSpeed);
                break;
            }
            case Stage.ScrollOverDelay:
            {
                // Snaps to the exact end position so the panel is not left short of FinalYPos by
                // the last fixed step.
                ScrollViewParent.SetAnchoredY(FinalYPos);
                _update = updateDelay;
                _currentStageTimer.reset(ScrollOverDelay);
                break;
            }
            case Stage.FadeOut:
            {
                _update = updateFadeOut;
                _currentStageTimer.reset(FadeOutDuration);
                break;
            }
            case Stage.InMemoriamFadeIn:
            {
                // Non-game-complete styles jump straight to FinalDelay, skipping the three
                // in-memoriam stages. The recursive call has already configured the final delay
                // when this break runs.
                if (CreditsStyle != Style.GameComplete)
                {
                    enterStage(Stage.FinalDelay);
                    break;
                }
                
                if (FadeGroup != null)
                {
                    // Hides the credits group before the memorial group fades in over it.
                    FadeGroup.alpha = 0f;
                }
                
                _update = updateMemoriamFadeIn;
                _currentStageTimer.reset(InMemoriamFadeIn);
                break;
            }
            case Stage.InMemoriamStayDelay:
            {
                _update = updateDelay;
                _currentStageTimer.reset(InMemoriamStayDuration);
                break;
            }
            case Stage.InMemoriamFadeOut:
            {
                _update = updateMemoriamFadeOut;
                _currentStageTimer.reset(InMemoriamFadeOut);
                break;
            }
            case Stage.FinalDelay:
            {
                // Hides the memorial group for the final delay; the null guard covers styles that
                // leave it unassigned.
                if (InMemoriamFadeGroup != null)
                {
                    InMemoriamFadeGroup.alpha = 0f;
                }
                
                _update = updateDelay;
                _currentStageTimer.reset(FinalDelay);
                break;
            }
            case Stage.NumStages:
            {
                // Terminal state: with no update delegate and no pending start, the timer stays
                // stopped.
                _update = null;
                _needsStart = false;
                switch (CreditsStyle)
                {
                    case Style.GameComplete:
                        // With no HUD instance the game-complete style simply ends without pushing
                        // anything.
                        if (GameHudScreen.Instance != null)
                        {
                            GameHudScreen.Instance.PushScreen("Game Completion");
                        }
                        break;
                    case Style.MainMenu:
                        PopScreen();
                        break;
                    default:
                        break;
                }
                break;
            }
        }
    }

    private void updateDelay()
    {
        // do nothing
    }

    private void updateFadeIn()
    {
        // Elapsed time is Duration minus TimeRemaining, passed as Easing.Linear(time, start,
        // change, duration); for example, 0.25 s into a 1 s fade gives alpha 0.25.
        updateBackdropAlpha(Easing.Linear(_currentStageTimer.Duration - _currentStageTimer.TimeRemaining, 0f, 1f, _currentStageTimer.Duration));
    }

    private void updateBackdropAlpha(float a)
    {
        // The game-complete style fades the backdrop image's alpha, and the main-menu style fades
        // the whole FadeGroup.
        switch (CreditsStyle)
        {
            case Style.GameComplete:
                Color c = BackdropImage.color;
                c.a = a;
                BackdropImage.color = c;
                break;
            case Style.MainMenu:
                FadeGroup.alpha = Easing.Linear(_currentStageTimer.Duration - _currentStageTimer.TimeRemaining, 0f, 1f, _currentStageTimer.Duration);
                break;
        }
    }

    private void updateScroll()
    {
        // Interpolates from _initialYPos by the full distance; for example, start 0, final 2000,
        // 50 of 200 seconds elapsed places the panel at Y 500.
        ScrollViewParent.SetAnchoredY(Easing.Linear(_currentStageTimer.Duration - _currentStageTimer.TimeRemaining, _initialYPos, FinalYPos - _initialYPos, _currentStageTimer.Duration));
    }

    private void updateFadeOut()
    {
        // Start 1 with change -1 runs alpha from 1 down to 0 over the stage.
        FadeGroup.alpha = Easing.Linear(_currentStageTimer.Duration - _currentStageTimer.TimeRemaining, 1f, -1f, _currentStageTimer.Duration);
    }

    private void updateMemoriamFadeIn()
    {
        InMemoriamFadeGroup.alpha = Easing.Linear(_currentStageTimer.Duration - _currentStageTimer.TimeRemaining, 0f, 1f, _currentStageTimer.Duration);
    }

    private void updateMemoriamFadeOut()
    {
        InMemoriamFadeGroup.alpha = Easing.Linear(_currentStageTimer.Duration - _currentStageTimer.TimeRemaining, 1f, -1f, _currentStageTimer.Duration);
    }

    /// <summary>
    /// Declaration order is playback order: advanceStage adds one, and FixedUpdate's skip compares
    /// with less-than.
    /// </summary>
    private enum Stage
    {
        InitialDelay,
        FadeIn,
        Scroll,
        ScrollOverDelay,
        FadeOut,
        InMemoriamFadeIn,
        InMemoriamStayDelay,
        InMemoriamFadeOut,
        FinalDelay,
        NumStages
    }

    public enum Style
    {
        GameComplete,
        MainMenu
    }

    private delegate void UpdateDelegate();
}
