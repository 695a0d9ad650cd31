/*
 * Fills option slots with dialogue choices and blocks gamepad interaction for the first 0.35
 * seconds after opening. On a click it reports the chosen index through choice_delegate and
 * closes.
 */
using UnityEngine;

public class DialogueSelectScreen : ScreenState
{
    public OnResolveChoiceDelegate choice_delegate;
    
    [SerializeField]
    private FontSizeSelectionIndicator[] options;
    
    private Timer _canSelectTimer;
    
    protected override void Awake()
    {
        base.Awake();
        GamepadNav.CanInteract = false;
        _canSelectTimer = new Timer(0.35f, false, false, EnableSelecting);
        _canSelectTimer.start();
    }

    private void Start()
    {
        // Sorting order 1 draws this canvas above canvases left at the default order 0.
        canvas.sortingOrder = 1;
    }

    private void Update()
    {
        _canSelectTimer.update();
    }

    private void EnableSelecting()
    {
        GamepadNav.CanInteract = true;
    }

    public void SetTextChoices(string[] choices)
    {
        // Example: 2 choices with 4 slots fills two and blanks two, which the Text setter hides.
        // Choices beyond the slot count are dropped, with a warning.
        for (int i = 0; i < options.Length; i++)
        {
            if (i < choices.Length)
            {
                options[i].Text = choices[i];
            }
            else
            {
                options[i].Text = string.Empty;
            }
        }

        if (choices.Length > options.Length)
        {
            Debug.LogWarning($"There are more dialogue choices then there are option displays! Add more option displays!");
        }
    }

    public void Click_ChooseOption(int id)
    {
        MenuAudioSfxHelper.PlayDialogChoiceMade();
        // The callback runs before the screen pops, so choice_delegate must be assigned before any
        // option can be clicked.
        choice_delegate(id);
        PopScreen();
    }

    public delegate void OnResolveChoiceDelegate(int choice);
}
