/*
 * Sends a cutscene to a step chosen by the hero's current companion key. With a key, an exact
 * match wins, then an entry marked any; with no key, an entry marked none is used. Failing that,
 * the first entry with an empty key or marked default is used, and failing that, the first entry.
 */
using UnityEngine;

public class CutsceneCheckCurrentCompanion : CutsceneBehavior
{
    [System.Serializable]
    public class Entry
    {
        public Cutscene_steps StepToRun;
        public string CompanionKey = "drai";
    }
    public Entry[] Entries;

    const string ANY = "any";
    const string NONE = "none";
    const string DEFAULT = "default";

    public override void RunStep()
    {
        bool foundStep = false;
        string key = SaveData.HeroStats.CompanionKey;
        // Entries marked any are consulted only when a companion is present. Example: no key with
        // entries [any, default] chooses default.
        if (!key.IsEmpty())
        {
            for (int i = 0; i < Entries.Length; ++i)
            {
                if (Entries[i].CompanionKey == key)
                {
                    chooseStep(Entries[i].StepToRun);
                    foundStep = true;
                    break;
                }
            }
            if (!foundStep)
            {
                for (int i = 0; i < Entries.Length; ++i)
                {
                    if (Entries[i].CompanionKey == ANY)
                    {
                        chooseStep(Entries[i].StepToRun);
                        foundStep = true;
                        break;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < Entries.Length; ++i)
            {
                if (Entries[i].CompanionKey == NONE)
                {
                    chooseStep(Entries[i].StepToRun);
                    foundStep = true;
                    break;
                }
            }
        }

        // If everything else fails, default to an entry that's marked with DEFAULT, or no companion key.
        if(!foundStep)
            for (int i = 0; i < Entries.Length; ++i)
            {
                if(Entries[i].CompanionKey.IsEmpty() || Entries[i].CompanionKey == DEFAULT)
                {
                    chooseStep(Entries[i].StepToRun);
                    foundStep = true;
                    break;
                }
            }

        // With no entries, nothing is chosen and the step keeps its existing go_to_step.
        if(!foundStep && Entries.Length > 0)
            chooseStep(Entries[0].StepToRun);
    }
}
