using UnityEngine;

/// <summary>
/// A place the plant boss can burst out of: Play runs its warning animation, and PlantSpawnPos is
/// where the plant then appears.
/// </summary>
public class PlantBossSpawnPoint : MonoBehaviour
{
    public Transform PlantSpawnPos;
    public Animator Animator;
    public string WarningAnim = "warning";

    public void Play()
    {
        Animator.Play(WarningAnim, 0, 0f);
    }
}
