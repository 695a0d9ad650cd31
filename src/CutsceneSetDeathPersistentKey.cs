/*
 * Adds a non-empty key to the death-persistent keys and skips it if already present, since Add
 * would throw.
 */
using UnityEngine;

public class CutsceneSetDeathPersistentKey : CutsceneBehavior
{
    public string KeyToSet;
    
    public override void RunStep()
    {
        if (!KeyToSet.IsEmpty() && !SaveData.DeathPersistentKeys.ContainsKey(KeyToSet))
            SaveData.DeathPersistentKeys.Add(KeyToSet, true);
    }
}
