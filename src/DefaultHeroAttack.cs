/*
 * Describes a fixed melee attack from this object's position, with no direction and no charge. It
 * remembers every object it has hit so that each object is accepted only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefaultHeroAttack : MonoBehaviour, HeroAttackInterface
{
    public float PushbackPower = 5f;

    public Vector2 AttackOrigin => transform.position;
    public bool HasHit { get; set; }
    public float PushPower => PushbackPower;
    public int Direction => 0;
    public bool ChargeAttack => false;
    public heroattack.AttackType Type => heroattack.AttackType.Melee;

    List<GameObject> _hitObjects;

    /// <summary>
    /// True until the object has been registered. The list is never cleared here, so one instance
    /// hits any object at most once.
    /// </summary>
    public bool OkToHitObject(GameObject obj) => _hitObjects == null || !_hitObjects.Contains(obj);
    public void RegisterHitWithObject(GameObject obj)
    {
        if (_hitObjects == null)
            _hitObjects = new List<GameObject>(1);

        _hitObjects.Add(obj);
    }
}
