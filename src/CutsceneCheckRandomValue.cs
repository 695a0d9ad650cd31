/*
 * Picks Option0 when Random.value falls below ChanceForFirstOption, otherwise Option1; a chance of
 * 0 therefore always picks Option1.
 */
using System;
using UnityEngine;

public class CutsceneCheckRandomValue : CutsceneBehavior
{
    // < ChanceForFirstOption runs first, else second
    public float ChanceForFirstOption = 0.5f;
    public Cutscene_steps Option0;
    public Cutscene_steps Option1;

    public override void RunStep()
    {
        chooseStep(UnityEngine.Random.value < ChanceForFirstOption ? Option0 : Option1);
    }
}
