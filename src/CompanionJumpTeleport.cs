/*
 * Moves the companion vertically with its PositionLerper: LerpUp glides it YDistance upward, and
 * LerpDown snaps it YDistance up, then glides it back to where it started.
 */
using UnityEngine;

public class CompanionJumpTeleport : MonoBehaviour
{
    public PositionLerper Lerper;
    public float YDistance = 3.0f;
    public float LerpDuration = 0.1f;

    void LerpUp()
    {
        Lerper.BeginLerp((Vector2)Lerper.transform.position + Vector2.up * YDistance, LerpDuration);
    }

    void LerpDown()
    {
        Vector2 target = Lerper.transform.position;
        Lerper.transform.position += (Vector3)(Vector2.up * YDistance);
        Lerper.BeginLerp(target, LerpDuration);
    }
}
