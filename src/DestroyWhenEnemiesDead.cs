/*
 * Destroys its own object once every entry in NPCs is null. An empty array destroys it on the
 * first tick.
 */
using UnityEngine;

public class DestroyWhenEnemiesDead : MonoBehaviour, IPausable
{
    public GameObject[] NPCs;

    private void FixedUpdate()
    {
        for (int i = 0; i < NPCs.Length; i++)
        {
            if (NPCs[i] != null)
                return;
        }

        Destroy(gameObject);
    }
}
