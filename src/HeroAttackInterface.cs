using UnityEngine;

/// <summary>
/// An attack of the hero or an ally that enemies react to when its collider hits them.
/// </summary>
public interface HeroAttackInterface
{
    Vector2 AttackOrigin { get; }
    bool HasHit { get; set; }
    int Direction { get; }
    bool ChargeAttack { get; }
    heroattack.AttackType Type { get; }

    bool OkToHitObject(GameObject obj);
    void RegisterHitWithObject(GameObject obj);
}
