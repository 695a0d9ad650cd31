/*
 * ScriptableObject describing a short dialog quip: the event types it responds to, a chance,
 * whether it is one-time, and ordered entries of text, each with a target NPC, a voice, a delay
 * and a display duration. It also carries global switch name lists, a requirement parameter and a
 * required companion. HasType scans Types in order and returns false when the array is null or
 * lacks the type.
 */
using UnityEngine;

public class ContextualDialogQuip : ScriptableObject
{
    public enum QuipType
    {
        EnteredRoom,
        CompanionKillsEnemy,
        HeroKillsEnemy,
        SecretRevealed,
        FoundCampfire,
        GotUpgrade,
        GlobalSwitchEnabled,
        GlobalSwitchDisabled,
        CompanionAttack,
        AreaDiscovered,
        Manual,
    }

    const string KEY_PREFIX = "QUIP_";

    public bool HasType(QuipType type)
    {
        if(Types == null)
        {
            return false;
        }

        for(int i = 0; i < Types.Length; i++)
        {
            if(Types[i] == type)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Built from the asset's name, so two quips whose assets share a name share a key.
    /// </summary>
    public string PersistentSaveKey { get { return KEY_PREFIX + this.name; } }

    public float Chance = 1;
    public bool OneTimeQuip = true;
    public QuipType[] Types;

    [System.Serializable]
    public struct QuipEntry
    {
        public NPC_type DialogDestination;
        public NPCVoiceType NpcVoice;
        public string DialogText;
        public float Delay;
        public float TextDuration;
    }
    public QuipEntry[] QuipEntries;

    public string[] GlobalSwitchOnReqs;
    public string[] GlobalSwitchOffReqs;

    public string RequirementParameter;
    public CompanionType RequiredCompanion;
}
