/*
 * Moves the body along the axis given by Direction at speed, keeping the other velocity component,
 * and lets speed fall by 10 per second unless has_constant_speed is set. Touching a trap_path
 * copies its direction, speed and delay, and a positive delay makes further trap_path contacts be
 * ignored until it counts down.
 */
using UnityEngine;

public class rotating_blade_base : MonoBehaviour, IPausable
{

	public Rigidbody2D rigi;

	public float speed;

	public trap_path.direction Direction;

	public float delay;

	public bool has_constant_speed;

	private void Start()
	{
		this.rigi = base.GetComponent<Rigidbody2D>();
	}

	private void FixedUpdate()
	{
		if (this.Direction == trap_path.direction.DOWN && this.speed > 0f)
		{
			this.rigi.velocity = new Vector2(this.rigi.velocity.x, -1f * this.speed);
		}
		if (this.Direction == trap_path.direction.UP && this.speed > 0f)
		{
			this.rigi.velocity = new Vector2(this.rigi.velocity.x, 1f * this.speed);
		}
		if (this.Direction == trap_path.direction.RIGHT && this.speed > 0f)
		{
			this.rigi.velocity = new Vector2(1f * this.speed, this.rigi.velocity.y);
		}
		if (this.Direction == trap_path.direction.LEFT && this.speed > 0f)
		{
			this.rigi.velocity = new Vector2(-1f * this.speed, this.rigi.velocity.y);
		}
		// For example, speed 5 reaches zero after 0.5 s, after which FixedUpdate stops writing
		// velocity.
		if (this.speed > 0f && !this.has_constant_speed)
		{
			this.speed -= Time.fixedDeltaTime * 10f;
		}
		if (this.delay > 0f)
		{
			this.delay -= Time.fixedDeltaTime;
		}
	}

	private void OnTriggerStay2D(Collider2D collider)
	{
		trap_path component = collider.GetComponent<trap_path>();
		if (component != null && this.delay <= 0f)
		{
			this.Direction = component.Direction;
			this.speed = component.speed;
			this.delay = component.delay;
		}
	}
}
