/*
 * Asset that holds a volley's launch arc and the speed and rotation-speed curves its projectiles
 * follow after launch. GetCurrentSpeed and GetCurrentRotationSpeed map seconds since launch onto a
 * curve's X axis by dividing by that curve's duration, then scale the curve value by the matching
 * maximum.
 */
using UnityEngine;

public class ProjectilePattern : ScriptableObject
{
    public const string LAUNCH_HEADER = "Launch Properties";
    public const string PROJECTILE_HEADER = "Projectile Properties";
    
    [Header(LAUNCH_HEADER)]
    
    [Tooltip("Number of particles to launch")]
    public int LaunchCount = 4;
    [Tooltip("Minimum angle bounds of arc projectiles are launched within")]
    public float MinAngle;
    [Tooltip("Maximum angle bounds of arc projectiles are launched within")]
    public float MaxAngle = 360;
    [Tooltip("Distance from launch origin along trajectory that projectile should be created")]
    public float LaunchDistance = 0.5f;
    
    [Header(PROJECTILE_HEADER)]

    [Tooltip("The speed of projectiles in this pattern, when 'SpeedCurve' is at 1.0 in the Y axis")]
    public float MaxSpeed = 8.0f;
    [Tooltip("The duration along which 'SpeedCurve' is applied, i.e. its X axis in seconds")]
    public float SpeedCurveDuration = 1.0f;
    [Tooltip("Specifies how projectiles' speeds change over time after being launched with this pattern")]
    public AnimationCurve SpeedCurve;
    [Tooltip("The rotation speed of projectiles in this pattern, when 'RotationCurve' is at 1.0 in the Y axis")]
    public float MaxRotationSpeed;
    [Tooltip("The duration along which 'RotationCurve' is applied, i.e. its X axis in seconds")]
    public float RotationCurveDuration = 1.0f;
    [Tooltip("Specifies how projectiles' rotation speeds change over time after being launched with this pattern")]
    public AnimationCurve RotationCurve;

    public float GetCurrentSpeed(float t)
    {
        // A zero duration evaluates the curve only at 0. Example: SpeedCurveDuration 2 and t 1
        // evaluate SpeedCurve at 0.5; if the curve is 0.5 there and MaxSpeed is 8, the result is
        // 4.
        return SpeedCurve.Evaluate(SpeedCurveDuration == 0.0f ? 0.0f : (t / SpeedCurveDuration)) * MaxSpeed;
    }

    public float GetCurrentRotationSpeed(float t)
    {
        return RotationCurve.Evaluate(RotationCurveDuration == 0.0f ? 0.0f : (t / RotationCurveDuration)) *
               MaxRotationSpeed;
    }
}
