/*
 * Keeps a target number of the attached stalactites present. Each time the respawn timer fires, it
 * regrows at most one randomly chosen slot whose stalactite has dropped and whose fallen piece is
 * gone.
 */
using UnityEngine;

public class DrakeBossStalactiteController : MonoBehaviour, IPausable
{
    public AttachedStalactite[] AttachedStalactites;
    public float RespawnInterval = 5f;
    public int TargetAmountAlive = 3;
    
    Timer _respawnTimer;

    private void Awake()
    {
        _respawnTimer = new Timer(RespawnInterval, true, true, respawn);
    }

    private void FixedUpdate()
    {
        _respawnTimer.update();
    }

    void respawn()
    {
        int amountAlive = 0;
        int amountOpen = 0;
        for (int i = 0; i < AttachedStalactites.Length; i++)
        {
            if (respawnable(AttachedStalactites[i]))
            {
                amountOpen++;
            }
            else
            {
                // Any slot that is not respawnable counts as alive, including ones that have not
                // dropped yet.
                amountAlive++;
            }
        }

        if (TargetAmountAlive > amountAlive)
        {
            // Counting down over the open slots picks one uniformly. With 3 open and index 1, the
            // second open slot is regrown. With no open slots, Range(0, 0) gives 0 and nothing is
            // regrown.
            int selectedIndex = Random.Range(0, amountOpen);
            for (int i = 0; i < AttachedStalactites.Length; i++)
            {
                if (respawnable(AttachedStalactites[i]))
                {
                    selectedIndex--;
                    if (selectedIndex < 0)
                    {
                        AttachedStalactites[i].RegrowStalactite();
                        break;
                    }
                }
            }
        }
    }

    bool respawnable(AttachedStalactite stalactite)
    {
        // Respawnable means the stalactite dropped and its fallen piece no longer exists.
        return stalactite.HasDropped && !stalactite.HasFallenStalactite;
    }
}
