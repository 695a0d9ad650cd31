/*
 * Chooses a cutscene step from Entries by the hero's saved skin, falling back through wildcard
 * entries when no exact match exists. Each pass takes the first matching entry in array order, and
 * a later pass runs only if no earlier pass chose a step.
 */
using System;
using UnityEngine;


public class CutsceneCheckPlayerSkin : CutsceneBehavior
{
    [Serializable]
    public class Entry
    {
        public Cutscene_steps StepToRun;
        public string HeroSkin = "drai";
    }

    public Entry[] Entries;


    /// <summary>
    /// Choose steps will not run if an exact match isn't found
    /// Instead, will try to match hero skin "any", then "none", then "default"
    /// </summary>
    private const string ANY = "any";
    private const string NONE = "none";
    private const string DEFAULT = "default";

    public override void RunStep()
    {
        bool runningStep = false;
        string heroSkin = SaveData.HeroStats.HeroSkin;

        // A non-empty skin tries an exact match and then "any"; an empty skin tries only "none".
        if (!heroSkin.IsEmpty())
        {
            for (int ind = 0; ind < Entries.Length; ++ind)
            {
                if (Entries[ind].HeroSkin == heroSkin)
                {
                    chooseStep(Entries[ind].StepToRun);
                    runningStep = true;
                    break;
                }
            }

            if (!runningStep)
            {
                for (int ind = 0; ind < Entries.Length; ++ind)
                {
                    if (Entries[ind].HeroSkin == ANY)
                    {
                        chooseStep(Entries[ind].StepToRun);
                        runningStep = true;
                        break;
                    }
                }
            }
        }
        else
        {
            for (int ind = 0; ind < Entries.Length; ++ind)
            {
                if (Entries[ind].HeroSkin == NONE)
                {
                    chooseStep(Entries[ind].StepToRun);
                    runningStep = true;
                    break;
                }
            }
        }


        // Both branches fall through to here: an entry with an empty or "default" skin catches
        // skins that have no exact or wildcard entry.
        if (!runningStep)
        {
            for (int ind = 0; ind < Entries.Length; ++ind)
            {
                if (Entries[ind].HeroSkin.IsEmpty() || Entries[ind].HeroSkin == DEFAULT)
                {
                    chooseStep(Entries[ind].StepToRun);
                    runningStep = true;
                    break;
                }
            }
        }


        // The last resort is the first entry, so a non-empty Entries always leads to some step; an
        // empty array chooses nothing.
        if (!runningStep && Entries.Length > 0)
        {
            chooseStep(Entries[0].StepToRun);
        }
    }
}
