using UnityEngine;

/// <summary>
/// A wave of rocks bursting out of the ground from the ogre's bash: the Rocks come up one after
/// another, evenly spaced over distance in direction dir, across Duration seconds. The group goes
/// back to the pool Lifespan seconds after the last rock.
/// </summary>
public class OgreRockWaveGroup : MonoBehaviour, IPausable
{
    public SpriteRenderer[] Rocks;
    public float Duration = 0.5f;
    public float Lifespan = 1f;

    private float _t;
    private int _shown;
    private bool _running;

    public void Run(int sortingOrder, float dir, float distance)
    {
        for (int i = 0; i < Rocks.Length; i++)
        {
            Rocks[i].gameObject.SetActive(false);
            Rocks[i].sortingOrder = sortingOrder;
            Rocks[i].transform.SetLocalPosition2D(dir * distance * (i + 1) / Rocks.Length, 0f);
            Rocks[i].transform.SetScaleX(Mathf.Sign(dir));
        }
        _t = 0f;
        _shown = 0;
        _running = true;
    }

    private void FixedUpdate()
    {
        if (!_running)
            return;

        _t += Time.fixedDeltaTime;
        while (_shown < Rocks.Length && _t >= Duration * _shown / Rocks.Length)
            Rocks[_shown++].gameObject.SetActive(true);

        if (_t >= Duration + Lifespan)
        {
            _running = false;
            this.PooledRelease();
        }
    }
}
