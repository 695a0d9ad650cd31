/*
 * Plays a tutorial sequence one step at a time. RunTutorial sets the step index to -1 and calls
 * startNextStep, which advances the index, pauses or resumes the game as the step asks, arms one
 * of two timers and shows the highlight and text. FixedUpdate polls the current step: input steps
 * wait out their delay and then for a matching button, while automatic steps advance a timer whose
 * callback moves on. progressStep sends the step's event, sets its switches and starts the next
 * step. Running past the last step or meeting a null step hides the UI, releases the pause and
 * clears the sequence.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public TutorialUIElement TutorialHighlight;
    public TutorialUIText TutorialText;



    /// <summary>
    /// True only while a sequence is active. It is false when no manager exists.
    /// </summary>
    public static bool InTutorial { get { return _instance != null && _instance._currentTutorial != null; } }

    private static TutorialManager _instance;

    private TutorialSequenceData _currentTutorial;
    /// <summary>
    /// Starts at -1 so that the first startNextStep lands on step 0.
    /// </summary>
    private int _currentStep;

    private Timer _inputDelayTimer;
    private Timer _automaticProgressTimer;

    private bool _paused;

    /// <summary>
    /// Button names accepted for the current input step. Null means any button is accepted.
    /// </summary>
    private string[] _inputOptions;



    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // Make sure stuff starts not-visible.
        TutorialHighlight.gameObject.SetActive(true);
        TutorialHighlight.gameObject.SetActive(false);
        TutorialText.gameObject.SetActive(true);
        TutorialText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing when no manager exists. The timers are created once and reused, and a new call
    /// replaces any running sequence from its first step.
    /// </summary>
    public static void RunTutorial(TutorialSequenceData tutorial)
    {
        if(_instance == null)
        {
            return;
        }
        _instance._currentTutorial = tutorial;
        _instance._currentStep = -1;
        if(_instance._inputDelayTimer == null)
        {
            _instance._inputDelayTimer = new Timer(1, false, false);
        }
        if(_instance._automaticProgressTimer == null)
        {
            _instance._automaticProgressTimer = new Timer(1, false, false, _instance.automaticProgresComplete);
        }
        _instance.startNextStep();
    }

    private void startNextStep()
    {
        _currentStep++;
        // Past the last step, so the sequence ends and the UI and pause state are restored.
        if(_currentStep >= _currentTutorial.Steps.Length)
        {
            // Done.
            TutorialHighlight.Hide();
            TutorialText.Hide();
            if(_paused)
            {
                unpause();
            }
            _currentTutorial = null;
            return;
        }

        TutorialStepData stepData = _currentTutorial.Steps[_currentStep];
        if(stepData == null)
        {
            Debug.LogError("Missing tutorial step in " + _currentTutorial.name + "! (startNextStep)");
            TutorialHighlight.Hide();
            TutorialText.Hide();
            if (_paused)
            {
                unpause();
            }
            _currentTutorial = null;
            return;
        }

        // Pausing or unpausing based on stepData.
        if (!_paused && stepData.PauseGame)
        {
            pause();
        }
        else if (_paused && !stepData.PauseGame)
        {
            unpause();
        }

        // Setup timers for progression.
        switch (stepData.Progression)
        {
            case TutorialStepData.ProgressionType.Input:
                // The input delay restarts with this step's value, and the automatic timer is
                // paused so its callback can't advance the step.
                _inputDelayTimer.reset(stepData.InputDelay);
                _inputDelayTimer.start();
                _automaticProgressTimer.Paused = true;

                if(StringExtensions.IsEmpty(stepData.InputToProgress) || stepData.InputToProgress == "any")
                {
                    _inputOptions = null;
                }
                else
                {
                    // Several inputs are separated by '|'. For example, "Jump|Attack" accepts
                    // either button.
                    _inputOptions = stepData.InputToProgress.Split('|');
                }
                break;
            case TutorialStepData.ProgressionType.Automatic:
                // The input timer is paused, and progression comes from the automatic timer's
                // callback.
                _inputDelayTimer.Paused = true;
                _automaticProgressTimer.reset(stepData.AutomaticProgressionDelay);
                _automaticProgressTimer.start();
                break;
        }

        // Show element to highlight if needed.
        if (stepData.ShowHighlightBox)
        {
            TutorialHighlight.Show(stepData.HighlightBoxPosition, stepData.HighlightBoxSize);
        }
        else
        {
            TutorialHighlight.Hide();
        }

        // Show text if needed.
        if (stepData.ShowText)
        {
            TutorialText.ShowWithText(stepData.TextToDisplay, stepData.TextPosition, stepData.TextBoxSize);
        }
        else
        {
            TutorialText.Hide();
        }
    }

    /// <summary>
    /// Applies the finished step's side effects before starting the next step. The next step may
    /// end the sequence.
    /// </summary>
    private void progressStep(TutorialStepData finishedStep)
    {
        // Send event on progress if needed.
        if (!finishedStep.SendGlobalEventOnProgress.IsEmpty())
        {
            GlobalEvents.SendEvent(new EventNotifier.Event(finishedStep.SendGlobalEventOnProgress));
        }

        // Set switches on/off if needed
        if(!finishedStep.SetGlobalSwitchOn.IsEmpty())
        {
            GlobalStats.SetSwitchState(finishedStep.SetGlobalSwitchOn, true, gameObject);
        }
        if (!finishedStep.SetGlobalSwitchOff.IsEmpty())
        {
            GlobalStats.SetSwitchState(finishedStep.SetGlobalSwitchOff, false, gameObject);
        }

        startNextStep();
    }

    void FixedUpdate()
    {
        if(_currentTutorial != null)
        {
            // Check progression
            TutorialStepData stepData = _currentTutorial.Steps[_currentStep];
            if (stepData == null)
            {
                Debug.LogError("Missing tutorial step in " + _currentTutorial.name + "! (FixedUpdate)");
                TutorialHighlight.Hide();
                TutorialText.Hide();
                if(_paused)
                {
                    unpause();
                }
                _currentTutorial = null;
                return;
            }

            switch (stepData.Progression)
            {
                case TutorialStepData.ProgressionType.Input:
                    _inputDelayTimer.update();
                    if(_inputDelayTimer.Completed && inputOk(stepData))
                    {
                        progressStep(stepData);
                    }
                    break;
                case TutorialStepData.ProgressionType.Automatic:
                    // Progression happens inside update, when the timer completes and calls
                    // automaticProgresComplete.
                    _automaticProgressTimer.update();
                    break;
            }
        }
    }

    /// <summary>
    /// Only options that are mapped actions are checked. If none are mapped, any button counts. For
    /// example, with "Jump|Foo" and only Jump mapped, only Jump progresses the step.
    /// </summary>
    private bool inputOk(TutorialStepData step)
    {
        if(_inputOptions == null)
        {
            return InputHelper.AnyButtonBegin(true);
        }
        bool allInvalidInputs = true;
        for(int i = 0; i < _inputOptions.Length; i++)
        {
            if(InputHelper.IsActionMapped(_inputOptions[i]))
            {
                allInvalidInputs = false; // At least ONE of the given inputs IS an actual mapped action, so we can't just fallback to "AnyButtonBegin" down below.
                if(InputHelper.GetButtonBegin(_inputOptions[i], true))
                {
                    return true;
                }
            }
        }
        return allInvalidInputs && InputHelper.AnyButtonBegin(true);
    }

    private void automaticProgresComplete()
    {
        progressStep(_currentTutorial.Steps[_currentStep]);
    }

    /// <summary>
    /// The pause is tagged with the sequence's TutorialTag, which unpause passes back to end it.
    /// </summary>
    private void pause()
    {
        PauseController.BeginTutorial(_currentTutorial.TutorialTag);
        _paused = true;
    }

    private void unpause()
    {
        PauseController.EndTutorial(_currentTutorial.TutorialTag);
        _paused = false;
    }

}
