/*
 * Spawns a burst of pooled particle objects at random points inside a rectangle around this
 * object. Each spawned object that has a Rigidbody2D gets a random gravity scale and velocity.
 */
using UnityEngine;

public class SimpleParticleBurst : MonoBehaviour
{
    public GameObject[] ParticlePrefabs;
    public IntegerVector NumRangeToSpawn;
    public HitboxFrameVisualizer SpawnRegion;
    public bool UseXPosSignForXDir = true;
    public Vector2 MinVelocity;
    public Vector2 MaxVelocity;
    public Vector2 ParticleGravityRange;
    public bool UseVSignForSpriteFlip;
    public bool UseScaleSignForDir;
    
    public void SpawnBurst()
    {
        if (ParticlePrefabs.Length == 0)
            return;
        
        var sRegion = SpawnRegion.Data.Offset;
        // Mirrors the region's horizontal offset when the object is flipped by a negative X scale.
        if (UseScaleSignForDir)
            sRegion.x *= Mathf.Sign(transform.localScale.x);
        
        float sHalfWidth = SpawnRegion.Data.Size.x / 2f;
        float sHalfHeight = SpawnRegion.Data.Size.y / 2f;
        // Both ends are inclusive: X 2 and Y 5 give 2 to 5 objects, and a Y not above X gives
        // exactly X.
        int count = NumRangeToSpawn.Y > NumRangeToSpawn.X ? Random.Range(NumRangeToSpawn.X, NumRangeToSpawn.Y + 1) : NumRangeToSpawn.X;
        // Prefabs are used in turn, starting from a random one and wrapping at the end of the
        // array.
        int i = Random.Range(0, ParticlePrefabs.Length);
        
        for (int j = 0; j < count; j++)
        {
            var pos = (Vector2)transform.position;
            pos += sRegion;
            float xOffset = Random.Range(-sHalfWidth, sHalfWidth);
            pos.x += xOffset;
            pos.y += Random.Range(-sHalfHeight, sHalfHeight);

            var p = ParticlePrefabs[i].PooledRetain();
            p.transform.SetPosition2D(pos);
            var rb = p.GetComponent<Rigidbody2D>();

            if (rb != null)
            {
                rb.simulated = true;
                rb.gravityScale = Random.Range(ParticleGravityRange.x, ParticleGravityRange.y);

                // A negative X offset with UseXPosSignForXDir sends the particle left. Otherwise
                // the scale sign is used when UseScaleSignForDir is set, and if not, the direction
                // stays positive.
                float xVelSign = 1f;
                if (UseXPosSignForXDir && xOffset < 0f)
                    xVelSign = -1f;
                else if (UseScaleSignForDir)
                    xVelSign = Mathf.Sign(transform.localScale.x);

                rb.velocity = new Vector2(Random.Range(MinVelocity.x, MaxVelocity.x) * xVelSign, Random.Range(MinVelocity.y, MaxVelocity.y));

                // Flipping reads the velocity just set, so the sprite faces its direction of
                // travel. This needs a SpriteRenderer on the prefab.
                if (UseVSignForSpriteFlip)
                    p.GetComponent<SpriteRenderer>().flipX = rb.velocity.x < 0f;
            }
            
            i++;
            if (i >= ParticlePrefabs.Length)
                i = 0;
        }
    }
}
