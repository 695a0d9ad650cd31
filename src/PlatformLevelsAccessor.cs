using System;
using UnityEngine;

/// <summary>
/// The floor heights of a multi-level arena, lowest first, with the x positions on each level
/// from which an actor can jump up to the next one. Heights and x positions are relative to this
/// transform.
/// </summary>
public class PlatformLevelsAccessor : MonoBehaviour
{
    [Serializable]
    public class PlatformLevel
    {
        public float Height;
        public float[] JumpUpXPositions;
    }

    /// <summary>
    /// An actor this far below a level's floor still counts as standing on it.
    /// </summary>
    public float HeightTolerance = 0.25f;
    public PlatformLevel[] Levels;

    /// <summary>
    /// Index of the highest level whose floor is at or below y, 0 when below them all.
    /// </summary>
    public int GetPlatformLevelForActor(float y)
    {
        int level = 0;
        for (int i = 0; i < Levels.Length; i++)
        {
            if (y + HeightTolerance >= transform.position.y + Levels[i].Height)
                level = i;
        }
        return level;
    }

    /// <summary>
    /// The jump-up point of the level nearest to x, or x itself when the level has none.
    /// </summary>
    public float GetClosestXPosForJumpUpward(float x, int level)
    {
        if (level < 0 || level >= Levels.Length || Levels[level].JumpUpXPositions == null)
            return x;

        float closest = x, best = float.MaxValue;
        foreach (float offset in Levels[level].JumpUpXPositions)
        {
            float jumpX = transform.position.x + offset;
            if (Mathf.Abs(jumpX - x) < best)
            {
                best = Mathf.Abs(jumpX - x);
                closest = jumpX;
            }
        }
        return closest;
    }
}
