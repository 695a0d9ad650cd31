/*
 * Name entry screen that uppercases each typed character, limits gamepad handling while the field
 * has focus, and plays a dismiss sound when popped.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewGameScreen : ScreenState
{
    public InputField NameEntryField;

    protected override void Awake()
    {
        base.Awake();

        NameEntryField.onValidateInput += onNameEntryValidate;
	}

    void FixedUpdate()
    {
        // Set on every physics tick, so OnlyNavigate follows focus and turns off as soon as the
        // field loses it.
        GamepadNav.OnlyNavigate = NameEntryField.isFocused;
    }


    private char onNameEntryValidate(string text, int charIndex, char addedChar)
    {
        return char.ToUpperInvariant(addedChar);
    }

    public void ConfirmEntry(string nameEntry)
    {
        Debug.Log("Confirmed name: " + nameEntry);
    }

    public void Click_Back()
    {
        PopScreen();
    }

    public override void PopScreen()
    {
        MenuAudioSfxHelper.PlaySettingsMenuDismissed();
        base.PopScreen();
    }
}
