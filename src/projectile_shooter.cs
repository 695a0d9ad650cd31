/*
 * Shoots pooled projectiles on a repeating, jittered timer while switched on, and implements
 * Switchable so other objects can turn it on and off. Each shot ignores collisions with this
 * object's colliders and gets a randomized velocity and x offset.
 */
using UnityEngine;

public class projectile_shooter : MonoBehaviour , IPausable, Switchable
{
	public bool ON;
	public GameObject projectile;
	public float default_spawn_timing = 3;
	public float spawn_timing = 0.1f;
	public Vector2 velocity = new Vector2(2, 0);
	public Vector2 random_x;
	public Vector2 random_y;
	public Vector2 random_timing;
	public Vector2 random_x_offset;
	public int dir = 1;
	public Transform spawn_point;
	void FixedUpdate () 
	{ 
		if(ON)
		{
			if(spawn_timing>0)
				spawn_timing-=Time.fixedDeltaTime;
			else
			{
				SpawnProjectile();
				// spawn_timing counts down only while ON. The next interval is
				// default_spawn_timing plus a random value between random_timing.x and
				// random_timing.y, and the starting 0.1 makes the first shot come quickly.
				spawn_timing = default_spawn_timing+Random.Range(random_timing.x,random_timing.y);
			}
		}
	}
	public void SpawnProjectile()
	{
		GameObject myshot = projectile.PooledRetain((Vector2)spawn_point.position,transform.rotation);
		Collider2D[] myStuff = GetComponentsInChildren<Collider2D>();
		Collider2D[] myShootStuff = myshot.GetComponentsInChildren<Collider2D>();
		foreach(Collider2D myColl in myStuff)
		{
			foreach(Collider2D myShootColl in myShootStuff)
			{
				Physics2D.IgnoreCollision(myShootColl, myColl);
			}
		}
		// dir 1 uses velocity as given and flips the shot's x scale; any other value negates both
		// velocity axes.
		if(dir==1)
		{
			myshot.GetComponent<Rigidbody2D>().velocity = new Vector2(velocity.x+Random.Range(random_x.x,random_x.y) , velocity.y+Random.Range(random_y.x,random_y.y));
			myshot.transform.position = new Vector2(myshot.transform.position.x+Random.Range(random_x_offset.x,random_x_offset.y), myshot.transform.position.y);
			myshot.transform.SetScaleX(-1);
		}
		else
		{
			myshot.GetComponent<Rigidbody2D>().velocity = new Vector2(-1*(velocity.x+Random.Range(random_x.x,random_x.y)) , -1*(velocity.y+Random.Range(random_y.x,random_y.y)));
			myshot.transform.position = new Vector2(myshot.transform.position.x+Random.Range(random_x_offset.x,random_x_offset.y), myshot.transform.position.y);
		}
	}
	public void Activate(bool animate)
	{
		ON = true;
	}
	public void Deactivate(bool animate)
	{
		ON = false;
	}
	public void Unlock()
	{

	}
}
