/*
 * Animated screen that shows its inspection menu on start and lets the menu take input only while
 * the screen's gamepad navigation is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class AchievementsScreen : AnimatedScreenState
{
    public InspectionMenu InspectMenu;

    protected override void Start()
    {
        base.Start();
        InspectMenu.Show();
    }

    private void FixedUpdate()
    {
        // AnimatedScreenState turns GamepadNav on only after the open animation completes, so menu
        // input stays off until then.
        if(GamepadNav.enabled)
        {
            InspectMenu.EnableInput();
        }
        else 
        {
          InspectMenu.DisableInput();  
        }

    }

    public override void PopScreen()
    {
        MenuAudioSfxHelper.PlaySettingsMenuDismissed();
        base.PopScreen();
    }

}
