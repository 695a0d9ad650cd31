/*
 * Counts down kill_need by one on each global "monsterkill" event.
 */
using UnityEngine;

public class KillTracker : MonoBehaviour
{
    public int kill_need = 4;

    // Use this for initialization
    void Start()
    {

        GlobalEvents.Listen("monsterkill", this, ontrackkill);
    }

    void ontrackkill(EventNotifier.Event e)
    {
        kill_need--;
    }
}
