/*
 * Unlocks an achievement when the cutscene reaches this step, optionally gated on up to two global
 * switches. An empty key only logs a warning.
 */
using UnityEngine;
using NaughtyAttributes;

public class CutsceneUnlockAchievement : CutsceneBehavior
{
    public string AchievementKey;

    public bool AddGlobalSwitchRequirement;

    [ShowIf(nameof(AddGlobalSwitchRequirement))]
    public string GlobalSwitchReq;

    public bool AddGlobalSwitchRequirement2;

    [ShowIf(nameof(AddGlobalSwitchRequirement2))]
    public string GlobalSwitchReq2;

    public override void RunStep()
    {
        if (AchievementKey.IsEmpty())
        {
            Debug.LogWarning($"Attempted to unlock an empty achievement key on object {gameObject.name} in scene {gameObject.scene.name}");
            return;
        }

        // Each requirement passes if it is turned off, if its switch name is empty, or if the
        // switch is on. Both requirements must pass before the unlock happens.
        if (!AddGlobalSwitchRequirement || GlobalSwitchReq.IsEmpty() || GlobalStats.GetSwitchState(GlobalSwitchReq))
        {
            if (!AddGlobalSwitchRequirement2 || GlobalSwitchReq2.IsEmpty() || GlobalStats.GetSwitchState(GlobalSwitchReq2))
            {
                AchievementManager.UnlockAchievement(AchievementKey);
            }
        }
    }
}
