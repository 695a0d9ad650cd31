/*
 * Branches on an integer PlayerPrefs value, read with DefaultValue when the key is missing: 0
 * picks Option0, anything else picks Option1.
 */
using UnityEngine;

public class CutsceneCheckPlayerPref : CutsceneBehavior
{
    public string PlayerPrefToCheck;
    public int DefaultValue;
    public Cutscene_steps Option0;
    public Cutscene_steps Option1;

    public override void RunStep()
    {
        chooseStep(PlayerPrefs.GetInt(PlayerPrefToCheck, DefaultValue) == 0 ? Option0 : Option1);
    }
}
