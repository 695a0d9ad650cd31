/*
 * Grants one upgrade, passing the inverse of GiveSilently as the second argument of ApplyUpgrade.
 */
using UnityEngine;

public class CutsceneGiveUpgrade : CutsceneBehavior
{
    public UpgradeType UpgradeToGive;
    [Tooltip("Marks whether to ignore popup and animation for receiving the upgrade")]
    public bool GiveSilently;


    public override void RunStep()
    {
        ShopData.ApplyUpgrade(UpgradeToGive, !GiveSilently);
    }
}
