/*
 * A switch hook: when activated and the shared controller allows it, it restarts the controller's
 * cooldown, then starts its own minion cutscene.
 */
using UnityEngine;

public class OgreBossMinionSpawner : MonoBehaviour, Switchable
{
    public OgreBossMinionSpawnController Controller;

    public Cutscene_starter MinionSpawnCutscene;

    public void Activate(bool animate)
    {
        if (Controller.CanSpawnMinion())
        {
            Controller.OnMinionSpawn();
            MinionSpawnCutscene.StartManually();
        }
    }

    public void Deactivate(bool animate) { }

    public void Unlock() { }
}
