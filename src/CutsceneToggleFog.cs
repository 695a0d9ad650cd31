/// <summary>
/// Sets the player's fog flag and broadcasts a matching fog-enable event.
/// </summary>
public class CutsceneToggleFog : CutsceneBehavior
{
    public bool enableFog;

    public override void RunStep()
    {
        PlayerReference.FogEnabled = enableFog;
        GlobalEvents.SendEvent(new RoomSpecificParticles.FogEnableEvent(enableFog));
    }
}
