/*
 * Moves the object up from its start position by a distance that loops with time.
 */
using UnityEngine;

public class Scroller : MonoBehaviour
{
    private Vector3 startPosition;
    public float scrollSpeed;
    public float tileSizeZ = 1f;

    void Start()
    {
        startPosition = transform.position;
    }

    void Update()
    {
        // Mathf.Repeat wraps the distance into the range from 0 up to tileSizeZ. With a speed of
        // 0.5 and a tile size of 1, a time of 3 gives 1.5, which wraps to 0.5.
        float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeZ);
        transform.position = startPosition + Vector3.up * newPosition;
    }
}
