/*
 * Fires several ProjectilePattern volleys from one point by putting each pattern into the required
 * ProjectileLauncher in turn and spacing the volleys evenly around a center angle. Every public
 * method fetches the launcher on first use, so the setters can be called before LaunchMultiVolley.
 */
using UnityEngine;

[RequireComponent(typeof(ProjectileLauncher))]
public class MultiProjectileLauncher : MonoBehaviour
{
    public ProjectilePattern[] Patterns;
    public float PatternDiffAngle = 180;
    public float AngleOffset = -17.5f;

    private ProjectileLauncher _launcher;

    public void LaunchMultiVolley(Vector2 launchOrigin, float centerAngle)
    {
        if (_launcher == null)
        {
            _launcher = GetComponent<ProjectileLauncher>();
        }

        float currentAngle;
        if (Patterns.Length > 1)
        {
            // find min angle to center angle by subtracting PatternDiffAngle accordingly
            var total = PatternDiffAngle * (Patterns.Length - 1);
            // Example: three patterns with PatternDiffAngle 180 give a total of 360, so volleys
            // aim at centerAngle-180, centerAngle and centerAngle+180. AngleOffset shifts each
            // launch but is never added to currentAngle.
            currentAngle = centerAngle - (total/2f);
        }
        else
        {
            currentAngle = centerAngle;
        }

        for (int i = 0; i < Patterns.Length; i++)
        {
            var pattern = Patterns[i];
            // The last pattern in the loop stays assigned on the launcher afterwards.
            _launcher.Pattern = pattern;
            _launcher.LaunchVolley(launchOrigin, currentAngle + AngleOffset);
            currentAngle += PatternDiffAngle;
        }
    }

    public void SetProjectilePrefab(projectile prefab)
    {
        if (_launcher == null)
        {
            _launcher = GetComponent<ProjectileLauncher>();
        }

        _launcher.ProjectilePrefab = prefab;
    }

    public void SetProjectileDestroyedCallback(projectile.OnDestroyedDelegate onProjectileDestroyedCallback)
    {
        if (_launcher == null)
        {
            _launcher = GetComponent<ProjectileLauncher>();
        }

        _launcher.OnProjectileDestroyedCallback = onProjectileDestroyedCallback;
    }
}
