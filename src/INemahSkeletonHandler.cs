using UnityEngine;

/// <summary>
/// The fight controller that spawns Nemah's skeletons, so a skeleton head can find its body.
/// </summary>
public interface INemahSkeletonHandler
{
    GameObject MostRecentSkeleton { get; }
}
