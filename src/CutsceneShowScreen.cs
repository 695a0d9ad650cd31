/*
 * Pushes the named HUD screen, the credits by default, when the step runs.
 */
using UnityEngine;

public class CutsceneShowScreen : CutsceneBehavior, IPausable
{
    public string ScreenName = "Credits";

    public override void RunStep()
    {
        GameHudScreen.Instance.PushScreen(ScreenName);
    }

}
