/*
 * Spawns a volley of pooled projectiles spread across a pattern's arc. LaunchVolley passes the
 * assigned Pattern and this instance's launchProjectile to the static LaunchVolleyWithPattern,
 * which works out one direction and spawn point per shot and hands them to the callback. The
 * callback mirrors the shot by this object's x scale when asked, attaches the destroyed callback,
 * launches the projectile and raises OnProjectileSpawned.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class ProjectileLauncher : MonoBehaviour
{
    [System.Serializable]
    public class ProjectileSpawnedEvent : UnityEvent<GameObject>
    {
    }

    public delegate void LaunchProjectileDelegate(ProjectilePattern pattern, Vector2 launchPos,
        Vector2 launchDir);

    public ProjectilePattern Pattern;
    public projectile ProjectilePrefab;
    public bool XDirFromScale;
    public bool XScaleFromScale;
    [ShowIf("XScaleFromScale")]public bool InvertXScaleFromScale;

    public ProjectileSpawnedEvent OnProjectileSpawned;
    public projectile.OnDestroyedDelegate OnProjectileDestroyedCallback;

    public void LaunchVolley(Vector2 launchOrigin, float rotationOffset = 0)
    {
        LaunchVolleyWithPattern(Pattern, launchOrigin, rotationOffset, launchProjectile);
    }

    public void LaunchVolleyNoOrigin()
    {
        LaunchVolley(transform.position);
    }

    // do the actual launching
    public static void LaunchVolleyWithPattern(ProjectilePattern pattern, Vector2 launchOrigin, float rotationOffset, LaunchProjectileDelegate launchCallback)
    {
        float patternDeltaAngle = pattern.MaxAngle - pattern.MinAngle;
        // When both bounds round to the same angle mod 360 (a full circle), the arc splits into
        // LaunchCount gaps so the last shot does not land on the first. Otherwise it splits into
        // LaunchCount-1 gaps so shots sit on both ends. Example: 0 to 360 with 4 shots steps by
        // 90, and 0 to 90 with 4 shots steps by 30.
        int launchCount =
            Mathf.RoundToInt(pattern.MinAngle) % 360 == Mathf.RoundToInt(pattern.MaxAngle) % 360
                ? pattern.LaunchCount
                : pattern.LaunchCount - 1;
        
        var slice = patternDeltaAngle / launchCount;

        var currentAngle = pattern.MinAngle + rotationOffset;

        for (int i = 0; i < pattern.LaunchCount; i++)
        {
            Vector2 launchDir = Vector2.up.VectorAtAngle(currentAngle);

            Vector2 launchPos = launchOrigin + launchDir * pattern.LaunchDistance;
            
            launchCallback(pattern, launchPos, launchDir);

            currentAngle += slice;
        }
    }

    private void launchProjectile(ProjectilePattern pattern, Vector2 launchPos, Vector2 launchDir)
    {
        if (XDirFromScale)
        {
            // With a negative x scale the sign is -1, so the spawn point moves back by
            // 2*launchDir.x*LaunchDistance, which mirrors it across the origin, and the
            // direction's x flips to match. A positive scale leaves both unchanged.
            launchPos.x += (Mathf.Sign(transform.lossyScale.x) - 1) * launchDir.x * pattern.LaunchDistance;
            launchDir.x *= Mathf.Sign(transform.lossyScale.x);
        }
        
        // create projectile object
        var projectile = ProjectilePrefab.PooledRetain(launchPos, Quaternion.identity);
        if (XScaleFromScale)
        {
            projectile.transform.SetScaleX((InvertXScaleFromScale?-1:1)*Mathf.Sign(transform.lossyScale.x));
        }

        if (OnProjectileDestroyedCallback != null)
        {
            projectile.OnDestroyedCallback = OnProjectileDestroyedCallback;
        }
        
        projectile.LaunchWithPattern(pattern, launchDir);

        OnProjectileSpawned?.Invoke(projectile.gameObject);
    }
}
