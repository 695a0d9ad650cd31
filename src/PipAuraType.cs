/*
 * Defines one of Pip's aura types: its display name, sprite, affinity and tag, strike damage that
 * scales with hero level, stun settings, and burn or freeze values that are editable only for the
 * Fire or Ice affinity. The damage properties are recomputed from GlobalStats on each read.
 */
using UnityEngine;
using NaughtyAttributes;

public class PipAuraType : ScriptableObject
{
    public string DisplayName = "LIGHT AURA";
    public Sprite UISprite;
    public NPCID.Affinity Affinity = NPCID.Affinity.Light;

    public string AuraTag = "lightaura";

    public int BaseStrikeDamage;
    public int StrikeDamageLevelScale;

    public float StrikeStunTime = 0.8f;
    public bool ShowStunStars = true;
    public int CurrentStrikeDamage
    {
        get
        {
            if (GlobalStats.AssistBoostedAttackEnabled)
            {
                // Damage is doubled when the assist boost is on; for example, base 5, scale 2 and
                // level 3 give 11, or 22 when boosted.
                return Mathf.RoundToInt((BaseStrikeDamage + StrikeDamageLevelScale * GlobalStats.globstats.HeroStats.Level) * 2f);
            }
            return BaseStrikeDamage + StrikeDamageLevelScale * GlobalStats.globstats.HeroStats.Level;
        }
    }

    [Header("Fire Aura Only")]
    [EnableIf("isFire")]
    public int BaseBurnDamage;
    [EnableIf("isFire")]
    public int BurnDamageLevelScale;
    public int BurnDamage
    {
        get
        {
            if (GlobalStats.AssistBoostedAttackEnabled)
            {
                return Mathf.RoundToInt((BaseBurnDamage + BurnDamageLevelScale * GlobalStats.globstats.HeroStats.Level) * 2f);
            }
            return BaseBurnDamage + BurnDamageLevelScale * GlobalStats.globstats.HeroStats.Level;
        }
    }

    [Header("Ice Aura Only")]
    [EnableIf("isIce")]
    public float FreezeDuration;

    /// <summary>
    /// Used by the EnableIf attributes, so the burn fields are editable only for Fire and the
    /// freeze field only for Ice.
    /// </summary>
    bool isFire()
    {
        return Affinity == NPCID.Affinity.Fire;
    }
    bool isIce()
    {
        return Affinity == NPCID.Affinity.Ice;
    }
}
