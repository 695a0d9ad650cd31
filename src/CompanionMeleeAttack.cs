/*
 * Drives a companion's melee attack. On the companion's attack callback, it plays an approach
 * animation and glides to the player. OnBeginDash, EnableDamager and DisableDamager move it
 * forward and arm or disarm a damage object scaled by hero level and companion strength upgrades.
 * It also tells the hero attack system which objects it has already struck, so each target is hit
 * once per armed window.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PositionLerper))]
public class CompanionMeleeAttack : MonoBehaviour, IPausable, HeroAttackInterface
{
    public Companion CompanionScript;
    public NPCID Damager;
    public string GoToAttackAnim;
    public LayerMask HitBlocker;
    public Transform MeleeOrigin;
    public float DashDistance = 2f;
    public float DashDuration = 0.3f;
    public int BaseDamage = 200;
    public int DamageLevelScale = 5;
    public float UpgradePowerMultIncrease = 0.25f;
    public float AttackPushPower = 10f;
    public float GoToAttackDuration = 0.2f;

    public Vector2 AttackOrigin { get { return (Vector2)MeleeOrigin.position; } }
    public bool HasHit { get; set; }
    public float PushPower { get { return AttackPushPower; } }
    public int Direction { get { return Mathf.RoundToInt(CompanionScript.transform.localScale.x); } }
    public bool ChargeAttack { get { return false; } }
    public heroattack.AttackType Type { get { return heroattack.AttackType.Melee; } }
    PositionLerper _positionLerper;
    Animator _animator;
    List<GameObject> _hitObjects;

    void Awake()
    {
        _positionLerper = CompanionScript.GetComponent<PositionLerper>();
        _animator = CompanionScript.GetComponent<Animator>();
        // Assignment replaces any earlier OnAttackCallback handler instead of adding to it.
        CompanionScript.OnAttackCallback = onAttack;
        GlobalEvents.Listen("POST_ROOM_SWITCH", this, onPostTransition);

        _hitObjects = new List<GameObject>(3);
    }
    #region Notifiers
    void OnBeginDash()
    {
        Vector2 dir = new Vector2(Mathf.Sign(CompanionScript.transform.localScale.x), 0);
        float dist = DashDistance;
        // The dash stops at the first HitBlocker hit. Example: DashDistance 2 with a wall 1.2 away
        // dashes 1.2.
        RaycastHit2D hit = Physics2D.Raycast(MeleeOrigin.position, dir, dist, HitBlocker);
        if (hit)
            dist = Mathf.Clamp(hit.distance, 0f, dist);
        _positionLerper.BeginLerp((Vector2)CompanionScript.transform.position + dir * dist, DashDuration);
    }

    void EnableDamager()
    {
        // Clearing the list lets every object be hit again, once per armed window.
        _hitObjects.Clear();
        float mult = 1f;
        if (SaveData.DataLoaded)
            mult += SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.CompanionStrength, RoomLoadingManager.GetCurrentWorldName()) * UpgradePowerMultIncrease;
        // Example: level 10 with two strength upgrades gives (200 + 5*10) * (1 + 2*0.25) = 375.
        Damager.attackpower = Mathf.RoundToInt((BaseDamage + DamageLevelScale * GlobalStats.globstats.HeroStats.Level) * mult);
        Damager.gameObject.SetActive(true);
    }

    void DisableDamager()
    {
        _hitObjects.Clear();
        Damager.gameObject.SetActive(false);
    }
    #endregion

    #region Behavior
    void onPostTransition(EventNotifier.Event e)
    {
        PostRoomTransitionEvent trans = e as PostRoomTransitionEvent;
        _positionLerper.ApplyOffset(new Vector2(trans.OffsetX, trans.OffsetY));
    }

    void onAttack()
    {
        _animator.Play(GoToAttackAnim);
        _positionLerper.BeginLerp((Vector2)PlayerReference.Transform.position + Vector2.up * CompanionScript.YOffset, GoToAttackDuration);
    }
    #endregion

    #region HeroAttackInterface
    public bool OkToHitObject(GameObject obj)
    {
        return !_hitObjects.Contains(obj);
    }

    public void RegisterHitWithObject(GameObject obj)
    {
        _hitObjects.Add(obj);
    }
    #endregion
}
