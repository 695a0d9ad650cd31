using UnityEngine;

/// <summary>
/// A hole that spawns: once spawning, it waits startspawn seconds, then brings out spawn_object
/// (if any) and repeats while spawn_number is left. connected_molehole is the hole it leads to.
/// </summary>
public class spawner : MonoBehaviour, IPausable
{
    public bool spawning;
    public float startspawn;
    public float timer_until_spawn = 1f;
    public int spawn_number;
    public GameObject spawn_object;
    public GameObject connected_molehole;
    public Animator anim;

    private void Awake()
    {
        if (anim == null)
            anim = GetComponent<Animator>();
    }

    public void StartSpawn()
    {
        spawning = true;
        startspawn = timer_until_spawn;
    }

    private void FixedUpdate()
    {
        if (!spawning)
            return;

        startspawn -= Time.fixedDeltaTime;
        if (startspawn > 0f)
            return;

        if (spawn_number > 0 && spawn_object != null)
        {
            Instantiate(spawn_object, transform.position, Quaternion.identity);
            spawn_number--;
        }

        if (spawn_number > 0 && spawn_object != null)
            startspawn = timer_until_spawn;
        else
            spawning = false;
    }
}
