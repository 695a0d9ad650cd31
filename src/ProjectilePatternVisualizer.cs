/*
 * Draws predicted trajectories for a ProjectilePattern, in edit mode too, using one pooled line
 * renderer per launched projectile. UpdateTrajectories repeats the arc spacing of
 * ProjectileLauncher.LaunchVolleyWithPattern, turning on one renderer per shot and hiding the
 * rest. updateLineForProjectile places each renderer at its spawn point and steps the pattern's
 * speed and rotation curves forward to fill in its points.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProjectilePatternVisualizer : MonoBehaviour
{
    public int PredictionFrames = 30;
    public float ArcDrawRadius = 2;
    public Line2D.Line2DRenderer[] PooledRenderers;
    public ProjectilePattern Pattern;

    public void UpdateTrajectories()
    {
        if (Pattern == null)
        {
            return;
        }
        
        float patternDeltaAngle = Pattern.MaxAngle - Pattern.MinAngle;
        int launchCount =
            Mathf.RoundToInt(Pattern.MinAngle) % 360 == Mathf.RoundToInt(Pattern.MaxAngle) % 360
                ? Pattern.LaunchCount
                : Pattern.LaunchCount - 1;
        
        var slice = patternDeltaAngle / launchCount;

        var currentAngle = Pattern.MinAngle;

        for (var i = 0; i < PooledRenderers.Length; i++)
        {
            var lineRenderer = PooledRenderers[i];
            // Shots beyond PooledRenderers.Length get no line.
            if (i < Pattern.LaunchCount)
            {
                lineRenderer.gameObject.SetActive(true);

                Vector2 launchDir = Vector2.up.VectorAtAngle(currentAngle);

                var launchPos = launchDir*Pattern.LaunchDistance;

                updateLineForProjectile(lineRenderer, launchPos);
                lineRenderer.Init();

                currentAngle += slice;
            }
            else
            {
                lineRenderer.gameObject.SetActive(false);
            }
        }
    }

    private void updateLineForProjectile(Line2D.Line2DRenderer renderer, Vector2 launchPos)
    {
        renderer.transform.SetLocalPosition2D(launchPos);
        
        // The simulation uses a fixed 60 Hz step, and points are relative to the renderer, so the
        // first point is zero. The heading is the spawn offset's direction, which needs a nonzero
        // LaunchDistance. Example: 30 PredictionFrames cover 29 steps, about 0.48 seconds.
        var deltaT = 1.0f / 60.0f;
        
        // simulate it on its own to generate a trajectory estimate
        var launchDir = launchPos.normalized;

        renderer.positionCount = PredictionFrames;
        float t = 0.0f; //time since launch
        
        var position = Vector2.zero;
        renderer.SetPosition(0, position);
        
        for (int sim = 1; sim < PredictionFrames; sim++)
        {
            t += deltaT;
            
            position += launchDir * deltaT * Pattern.GetCurrentSpeed(t);
            if (Pattern.MaxRotationSpeed != 0.0f)
            {
                launchDir = launchDir.VectorAtAngle(deltaT * Pattern.GetCurrentRotationSpeed(t));
            }

            renderer.SetPosition(sim, position);
        }
    }
}
