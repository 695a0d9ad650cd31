/*
 * Clears Invulnerable on the assigned chest when the step runs.
 */
using UnityEngine;

public class CutsceneMakeChestOpenable : CutsceneBehavior
{
    public Chest ChestToOpen;

    public override void RunStep()
    {
        ChestToOpen.Invulnerable = false;
    }
}
