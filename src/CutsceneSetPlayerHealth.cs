/*
 * Sets hero health: zero or below deals damage equal to current life, and anything higher is
 * capped at max life, so 50 with a max of 30 gives 30.
 */
using UnityEngine;


public class CutsceneSetPlayerHealth : CutsceneBehavior
{
    public int HpToSet = 50;

    public override void RunStep()
    {
        if(HpToSet <= 0)
        {
            GlobalStats.DamageHero(GlobalStats.globstats.HeroStats.CurrentLife);
        }
        else
        {
            GlobalStats.globstats.HeroStats.CurrentLife = Mathf.Min(HpToSet, GlobalStats.globstats.HeroStats.MaxLife);
        }
    }
}
