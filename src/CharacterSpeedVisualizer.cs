using UnityEngine;

/// <summary>
/// Shows speed while running: every Interval seconds it leaves an afterimage of Source (a pooled
/// sprite that fades out on its own) at the character's position.
/// </summary>
public class CharacterSpeedVisualizer : MonoBehaviour, IPausable
{
    public SpriteRenderer Source;
    public SpriteRenderer AfterimagePrefab;
    public float Interval = 0.04f;

    private bool _running;
    private float _untilNext;

    public void Run()
    {
        _running = true;
        _untilNext = 0f;
    }

    public void Stop()
    {
        _running = false;
    }

    private void FixedUpdate()
    {
        if (!_running)
            return;

        _untilNext -= Time.fixedDeltaTime;
        if (_untilNext > 0f)
            return;

        _untilNext = Interval;
        var image = AfterimagePrefab.PooledRetain(Source.transform.position, Source.transform.rotation);
        image.sprite = Source.sprite;
        image.flipX = Source.flipX;
        image.transform.localScale = Source.transform.lossyScale;
    }
}
