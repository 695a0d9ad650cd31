using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A surface that carries what stands on it at its velocity: the body's velocity when Body is set
/// (a moving platform), otherwise Velocity (a conveyor). Riders touching its trigger get
/// WalkWithPlatform once per physics step with the distance to move that step.
/// </summary>
public class VelocityMovingPlatform : MonoBehaviour, IPausable
{
    public Rigidbody2D Body;
    public Vector2 Velocity;
    /// <summary>
    /// Height of the walking surface above this transform; riders whose feet are below it are
    /// not carried.
    /// </summary>
    public float FloorYOffset;
    public bool useYCheckForPlayer = true;

    public float FloorYPos { get { return transform.position.y + FloorYOffset; } }

    private readonly HashSet<GameObject> _carriedThisStep = new HashSet<GameObject>();

    public Vector2 GetVelocity()
    {
        return Body != null ? Body.velocity : Velocity;
    }

    private void FixedUpdate()
    {
        _carriedThisStep.Clear();
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (!enabled)
            return;

        Vector2 step = GetVelocity() * Time.fixedDeltaTime;
        var hero = other.GetComponentInParent<player>();
        if (hero != null)
        {
            if (_carriedThisStep.Add(hero.gameObject))
                hero.WalkWithPlatform(step, this);
            return;
        }

        var npc = other.GetComponentInParent<NPCBrain>();
        if (npc != null && _carriedThisStep.Add(npc.gameObject))
            npc.WalkWithPlatform(step, this);
    }
}
