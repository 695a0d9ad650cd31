/// <summary>
/// Routes the cutscene on whether a death-persistent key has been set.
/// </summary>
public class CutsceneCheckDeathPersistentKey : CutsceneBehavior
{
    public string KeyToCheck;
    public Cutscene_steps NextStepIfOff;
    public Cutscene_steps NextStepIfOn;

    public override void RunStep()
    {
        // An empty key or a key never added both take the off branch, so a blank KeyToCheck always
        // yields NextStepIfOff.
        Cutscene_steps stepToRun = KeyToCheck.IsEmpty() || !SaveData.DeathPersistentKeys.ContainsKey(KeyToCheck) ? NextStepIfOff : NextStepIfOn;

        Cutscene_steps step = GetComponent<Cutscene_steps>();
        step.go_to_step = stepToRun;

        //Set the next step for when the current is done in case we skip
        step.GetStarter().next_step = stepToRun;
    }
}
