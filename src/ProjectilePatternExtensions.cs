/*
 * Steers a Rigidbody2D by a ProjectilePattern, given t seconds since launch, by turning its
 * heading and resetting its speed.
 */
using UnityEngine;

public static class ProjectilePatternExtensions
{
    public static void ApplyProjectilePattern(this Rigidbody2D self, ProjectilePattern pattern, float t)
    {
        bool applyRotation = pattern.MaxRotationSpeed != 0.0f;
        bool applySpeed = t <= pattern.SpeedCurveDuration;
        if (!applyRotation && !applySpeed)
        {
            return;
        }
        
        var velocity = self.velocity.normalized;
        
        if (applyRotation)
        {
            velocity = velocity.VectorAtAngle(Time.fixedDeltaTime * pattern.GetCurrentRotationSpeed(t));
        }

        // After SpeedCurveDuration has passed, the current magnitude is kept, so the body holds
        // its last speed while rotation may still turn it.
        self.velocity = velocity *
                        (applySpeed
                            ? pattern.GetCurrentSpeed(t)
                            : self.velocity.magnitude);
    }
}
