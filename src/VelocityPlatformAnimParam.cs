/*
 * Feeds the moving platform's horizontal velocity to an animator float, keeping its sign and
 * clamping its scaled size. For example, velocity -40 with multiplier 1 and max 25 gives -25.
 */
using UnityEngine;

public class VelocityPlatformAnimParam : MonoBehaviour, IPausable
{
    public Animator Animator;
    public VelocityMovingPlatform MovingPlatform;
    public string AnimParam = "anim_speed";
    public float MaxValue = 25f;
    public float MinValue;
    public float Multiplier = 1f;
    
    private void FixedUpdate()
    {
        if (Animator.isActiveAndEnabled)
        {
            var vel = MovingPlatform.GetVelocity().x;
            
            Animator.SetFloat(AnimParam, Mathf.Sign(vel) * Mathf.Clamp(Mathf.Abs(vel) * Multiplier, MinValue, MaxValue));
        }
    }
}
