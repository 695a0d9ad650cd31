/*
 * Applies the saved hero skin to the body, head and arms animators, to their cutscene
 * counterparts, and to the player's locked-hero controllers. Awake finds the skin whose Name
 * matches the saved skin name and applies it once. It then subscribes to the age-update event so
 * the head controllers are chosen again when the hero's age changes. If there is no match or no
 * loaded save data, _skinData stays null and every update returns at once.
 */
using UnityEngine;

public class SwapHeroAnimatorControllers : MonoBehaviour
{
    public const string AGE_UPDATED_EVENT = "AGE_UPDATE";
    
    public player PlayerScript;
    public Animator BodyAnimator;
    public Animator HeadAnimator;
    public Animator ArmsAnimator;
    public Animator CutsceneBodyAnimator;
    public Animator CutsceneHeadAnimator;
    public Animator CutsceneArmsAnimator;
    public HeroSkinCollection AllHeroSkinData;
    public bool IgnoreAge;

    private HeroSkinData _skinData;
    
    private void Awake()
    {
        if (SaveData.DataLoaded)
        {
            for (int i = 0; i < AllHeroSkinData.AllSkins.Length; i++)
            {
                if (AllHeroSkinData.AllSkins[i].Name == SaveData.HeroStats.HeroSkin)
                {
                    _skinData = AllHeroSkinData.AllSkins[i];
                    UpdateAnimatorControllers();
                    break;
                }
            }
        }
        else
        {
            Debug.LogWarning("Save data not loaded when attempting to set player skin.");
        }
        
        // Subscribes even when no skin was found, but updates then do nothing.
        GlobalEvents.Listen(AGE_UPDATED_EVENT, this, onAgeUpdated);
    }
    
    public void UpdateAnimatorControllers()
    {
        if (_skinData == null)
            return;
        // An age below 1, or IgnoreAge, keeps the regular head controllers. An age of 1 or more
        // switches to the aged ones.
        bool hair = IgnoreAge || SaveData.HeroStats.Age < 1;
        
        // Each animator is assigned only when its controller differs, so repeated calls on age
        // updates leave unchanged animators alone. Unassigned animators are skipped.
        if (BodyAnimator != null && BodyAnimator.runtimeAnimatorController != _skinData.BodyController)
            BodyAnimator.runtimeAnimatorController = _skinData.BodyController;
        if (HeadAnimator != null)
        {
            if (hair)
            {
                if (HeadAnimator.runtimeAnimatorController != _skinData.HeadController)
                    HeadAnimator.runtimeAnimatorController = _skinData.HeadController;
            }
            else
            {
                if (HeadAnimator.runtimeAnimatorController != _skinData.AgedHeadController)
                    HeadAnimator.runtimeAnimatorController = _skinData.AgedHeadController;
            }
        }
        if (ArmsAnimator != null && ArmsAnimator.runtimeAnimatorController != _skinData.ArmsController)
            ArmsAnimator.runtimeAnimatorController = _skinData.ArmsController;
        if (CutsceneBodyAnimator != null && CutsceneBodyAnimator.runtimeAnimatorController != _skinData.CutsceneBodyController)
            CutsceneBodyAnimator.runtimeAnimatorController = _skinData.CutsceneBodyController;
        if (CutsceneHeadAnimator != null)
        {
            if (hair)
            {
                if (CutsceneHeadAnimator.runtimeAnimatorController != _skinData.CutsceneHeadController)
                    CutsceneHeadAnimator.runtimeAnimatorController = _skinData.CutsceneHeadController;
            }
            else
            {
                if (CutsceneHeadAnimator.runtimeAnimatorController != _skinData.CutsceneAgedHeadController)
                    CutsceneHeadAnimator.runtimeAnimatorController = _skinData.CutsceneAgedHeadController;
            }
        }
        if (CutsceneArmsAnimator != null && CutsceneArmsAnimator.runtimeAnimatorController != _skinData.CutsceneArmsController)
            CutsceneArmsAnimator.runtimeAnimatorController = _skinData.CutsceneArmsController;
        // The player's locked-hero controllers follow the same skin and the same age-based head
        // choice as the visible animators.
        if (PlayerScript != null)
        {
            PlayerScript.LockedHeroAnimController = _skinData.LockedHeroController;
            if (hair)
            {
                PlayerScript.LockedHeroHeadAnimController = _skinData.LockedHeroHeadController;
            }
            else
            {
                PlayerScript.LockedHeroHeadAnimController = _skinData.LockedHeroAgedHeadController;
            }
        }
    }

    private void onAgeUpdated(EventNotifier.Event e)
    {
        UpdateAnimatorControllers();
    }
}
