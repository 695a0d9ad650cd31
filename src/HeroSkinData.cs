/*
 * Describes one hero skin: a display name, normal and aged portraits, and animator controllers for
 * gameplay body, head and arms. It also holds the cutscene versions of those controllers, a menu
 * idle, the death UI and the locked-hero display. Each head controller, the portrait and the death
 * UI also have an aged counterpart.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Hero Skin Data", menuName = "Hero Skin Data")]
public class HeroSkinData : ScriptableObject
{
    public string Name;
    public Sprite Portrait;
    public Sprite AgedPortrait;

    public RuntimeAnimatorController BodyController;
    public RuntimeAnimatorController HeadController;
    public RuntimeAnimatorController AgedHeadController;
    public RuntimeAnimatorController ArmsController;

    public RuntimeAnimatorController CutsceneBodyController;
    public RuntimeAnimatorController CutsceneHeadController;
    public RuntimeAnimatorController CutsceneAgedHeadController;
    public RuntimeAnimatorController CutsceneArmsController;

    public RuntimeAnimatorController MenuIdleController;

    public RuntimeAnimatorController DeathUIController;
    public RuntimeAnimatorController AgedDeathUIController;

    public RuntimeAnimatorController LockedHeroController;
    public RuntimeAnimatorController LockedHeroHeadController;
    public RuntimeAnimatorController LockedHeroAgedHeadController;
}
