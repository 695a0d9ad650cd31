/*
 * Describes one NPC conversation: the conditions that let it start, its first entry, the menu text
 * offered for it, and the death-persistent keys it writes once run. CanRun checks, in order, the
 * conversation's own switch, the required global switches, the required death-persistent keys and
 * the world name, and returns false at the first check that fails. SetDeathPersistentKeys writes
 * into the same SaveData dictionary that CanRun reads, so running one conversation can change
 * which conversations pass later checks.
 */
using UnityEngine;
using NaughtyAttributes;

public class NpcConversation : ScriptableObject
{
    private const string SWITCH_KEY_PREFIX = "npcconvo_";
    public string[] GlobalSwitchReqOn;
    public string[] GlobalSwitchReqOff;
    public string[] DeathPersistKeyReqOn;
    public string[] DeathPersistKeyReqOff;
    public bool RequireSpecificWorld;
    [ShowIf("RequireSpecificWorld")]
    public string WorldReqName = "FinalDungeon";

    public NpcConversationEntry FirstEntry;
    public string DialogChoiceString = "How's it going?";

    public bool RepeatableConversation;

    public string DeathPersistKeyToSetOn;
    public string DeathPersistKeyToSetOff;

    /// <summary>
    /// The key is the prefix plus the asset name, so an asset named "Intro" gives "npcconvo_Intro",
    /// and renaming the asset changes the key.
    /// </summary>
    public string GetGlobalSwitchKey()
    {
        return SWITCH_KEY_PREFIX + name;
    }
    /// <summary>
    /// Check if I meet the requirements to run this conversation
    /// </summary>
    public bool CanRun()
    {
        // A non-repeatable conversation is refused once its own switch reads true; an unset switch
        // reads as false here.
        if (!RepeatableConversation && GlobalStats.GetSwitchState(GetGlobalSwitchKey(), false)) return false;
        // These two arrays are read without a null check, unlike the death-key arrays below, so
        // they must be assigned, even if empty.
        for (int i = 0; i < GlobalSwitchReqOn.Length; i++)
        {
            if (!GlobalStats.GetSwitchState(GlobalSwitchReqOn[i], false)) return false;
        }
        for (int i = 0; i < GlobalSwitchReqOff.Length; i++)
        {
            if (GlobalStats.GetSwitchState(GlobalSwitchReqOff[i], false)) return false;
        }

        if (DeathPersistKeyReqOn != null)
        {
            for (int i = 0; i < DeathPersistKeyReqOn.Length; i++)
            {
                // A missing key counts as false, so it fails an "on" requirement.
                if (!SaveData.DeathPersistentKeys.TryGetValue(DeathPersistKeyReqOn[i], out bool value) || !value) return false;
            }
        }

        if (DeathPersistKeyReqOff != null)
        {
            for (int i = 0; i < DeathPersistKeyReqOff.Length; i++)
            {
                // A missing key passes an "off" requirement; only a key stored as true fails it.
                if (SaveData.DeathPersistentKeys.TryGetValue(DeathPersistKeyReqOff[i], out bool value) && value) return false;
            }
        }

        if (RequireSpecificWorld && WorldReqName != RoomLoadingManager.GetCurrentWorldName()) return false;

        return true;
    }

    /// <summary>
    /// Stuff it sets if it's just been run
    /// </summary>
    public void SetDeathPersistentKeys()
    {
        // Each key is written only when its name is not empty, and it is added if absent. If both
        // fields name the same key, the off write comes last and leaves the key false.
        if (!StringExtensions.IsEmpty(DeathPersistKeyToSetOn))
        {
            if (SaveData.DeathPersistentKeys.ContainsKey(DeathPersistKeyToSetOn))
            {
                SaveData.DeathPersistentKeys[DeathPersistKeyToSetOn] = true;
            }
            else
            {
                SaveData.DeathPersistentKeys.Add(DeathPersistKeyToSetOn, true);
            }
        }
        if (!StringExtensions.IsEmpty(DeathPersistKeyToSetOff))
        {
            if (SaveData.DeathPersistentKeys.ContainsKey(DeathPersistKeyToSetOff))
            {
                SaveData.DeathPersistentKeys[DeathPersistKeyToSetOff] = false;
            }
            else
            {
                SaveData.DeathPersistentKeys.Add(DeathPersistKeyToSetOff, false);
            }
        }
    }
}
