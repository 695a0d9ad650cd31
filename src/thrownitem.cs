/*
 * Drives one thrown object, either a real projectile or a tracer that only predicts where a throw
 * will land. Throw copies settings from an ItemType and sets the launch velocity, and FixedUpdate
 * then runs either the tracer step or the full simulation on each physics step. The full step runs
 * a timer, lets pip eat the item, detects when it comes to rest, fades it out and sets its tag to
 * an attack tag while it moves fast. Collision callbacks play sounds and can stop the item or
 * hinge it to another body, and these share the stopped and stuckonmovingobject flags with the
 * physics step. OnReturnToPool clears this state so the object can be thrown again.
 */
using System;
using UnityEngine;

public class thrownitem : MonoBehaviour, IPausable, PipFood
{
	public const string THROWN_ROCK_TAG = "thrownrock";

	public const string FINISHED_TAG = "finished";

	public Material dark;

	public AudioSource AudioSource;

	public AudioClip HitGroundSound;

	public AudioClip HitEntitySound;

	public AudioClip eat;

	private const float THROW_CHARGE_BOOST = 1.4f;

	/// <summary>
	/// Limit on eaten for sticky items; non-sticky items use a fixed limit of 10.
	/// </summary>
	public int sticky_eaten_value;

	public bool stopped;

	public int timerattacktag;

	public float timer;

	public int eaten;

	public bool stinkstrikeactivated;

	public bool IsTracer;

	public int direction = 1;

	public ItemType ItemType { get; private set; }

	public Rigidbody2D Rigidbody;

	public SpriteRenderer SpriteRenderer;

	public Collider2D PhysicalCollider;

	public Collider2D TriggerCollider;

	private bool awayfromcamera;

	/// <summary>
	/// The timer gains 50 per second of fixed time, so the thresholds 10, 25, 45 and 120 in
	/// updateTrue are 0.2 s, 0.5 s, 0.9 s and 2.4 s.
	/// </summary>
	private const float TIMER_SCALE = 50f;

	private const float PIP_CHASE_DELAY = 10f;

	private const float OUT_OF_BOUNDS_DELAY = 25f;

	private const float MAX_DURATION = 4f;

	private int bouncecount;

	private Color start;

	private float t;

	private Color end;

	private Vector2 _cachedVelocity;

	private bool stuckonmovingobject;

	private float chargedstrength;

	private bool chaseSet;

	private bool _wentOutsideBounds;

	private Timer _maxDurTimer;

	private HingeJoint2D _hingeJoint;

	public Vector2 CachedVelocity => _cachedVelocity;

	public LayerMask TrajectoryEndMask;

	public float PushPower;

	private void Start()
	{
		if (!IsTracer)
		{
			// The fade target keeps the start RGB with alpha 0; tracers skip this and never fade.
			start = SpriteRenderer.color;
			end = new Color(start.r, start.g, start.b, 0f);
		}
	}

	public void Throw(ItemType itemType, float chargingThrow, Vector2 aimDirection)
	{
		// Each field set here comes from the ItemType, but updateTrue replaces PushPower on the
		// first physics step.
		chargedstrength = chargingThrow;
		ItemType = itemType;
		if (!IsTracer)
		{
			base.tag = itemType.Tag;
			// A pooled object thrown again reuses its existing max-duration timer instead of
			// building a new one.
			if (_maxDurTimer != null)
			{
				_maxDurTimer.resetAndStart();
			}
			else
			{
				_maxDurTimer = new Timer(4f, false, true, onMaxDurComplete);
			}
		}
		if (SpriteRenderer != null)
		{
			SpriteRenderer.sprite = itemType.GameplaySprite;
		}
		HitGroundSound = itemType.HitGroundSound;
		HitEntitySound = itemType.HitEntitySound;
		PhysicalCollider.offset = itemType.ColliderOffset;
		if (TriggerCollider != null)
		{
			TriggerCollider.offset = itemType.ColliderOffset;
		}
		Rigidbody.mass = itemType.Mass;
		Rigidbody.velocity = GetThrowVelocity(chargingThrow, aimDirection);
		PushPower = itemType.PushPower;
		chaseSet = false;
	}

	public static Vector2 GetThrowVelocity(float chargingThrow, Vector2 aimDirection)
	{
		// Example: aim (1, 0) with charge 10 gives velocity (14, 0).
		return aimDirection * chargingThrow * 1.4f;
	}

	private void FixedUpdate()
	{
		if (IsTracer)
		{
			updateTracer();
		}
		else
		{
			updateTrue();
		}
	}

	private void updateTracer()
	{
		// Predicts the next step's velocity from drag minus mass and from gravity. With dt 0.02,
		// drag 1 and mass 0.5, the factor is 0.99. A circle of radius 0.1 is then cast over one
		// step of travel, and any hit on TrajectoryEndMask completes the tracer.
		Vector2 vector = Rigidbody.velocity;
		vector *= 1f - Time.fixedDeltaTime * (Rigidbody.drag - Rigidbody.mass);
		vector += Physics2D.gravity * Rigidbody.gravityScale * Time.fixedDeltaTime;
		if (Physics2D.CircleCast((Vector2)base.transform.position + PhysicalCollider.offset, 0.1f, vector.normalized, vector.magnitude * Time.fixedDeltaTime, TrajectoryEndMask).collider != null)
		{
			GetComponent<ThrowTracer>().Complete();
		}
	}

	private void updateTrue()
	{
		if (_wentOutsideBounds)
		{
			// Once out of bounds the item stays frozen; it is destroyed at once unless AttractBat
			// is set, in which case it lasts until the timer passes 25.
			if (!ItemType.AttractBat || timer > 25f)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
		}
		else if (RoomLoadingManager.GetRoomOffsetForObject(base.transform).HasValue)
		{
			// A room offset for this transform is the out-of-bounds signal: the item is stopped,
			// loses gravity and is flagged.
			Rigidbody.velocity = Vector2.zero;
			Rigidbody.gravityScale = 0f;
			_wentOutsideBounds = true;
		}
		timer += Time.fixedDeltaTime * 50f;
		// Pip is told about this food only once per throw, after 0.2 s of flight.
		if (ItemType.AttractBat && !chaseSet && timer > 10f)
		{
			chaseSet = true;
			PlayerReference.PipScript.AddFood(this, pip.FoodPriority.Fruit);
		}
		// Stink items are never eaten up here. Other items are eaten once eaten passes their
		// limit.
		if (!ItemType.Stink && ((eaten > 10 && !ItemType.Sticky) || (eaten > sticky_eaten_value && ItemType.Sticky)))
		{
			AudioSfxController.PlayClipAtPoint(eat, base.transform.position, 0.65f, 1f);
			// Destroy takes effect at the end of the frame, so the light reward below still runs.
			UnityEngine.Object.Destroy(base.gameObject);
			// Light items set brightness to 1.38 and add 300 duration. Others add their
			// NutritionalValue and raise brightness to at least 1.16.
			if (ItemType.IncreasesLight)
			{
				PlayerReference.PipScript.brightstrength = 1.38f;
				PlayerReference.PipScript.brightlightduration += 300f;
			}
			else
			{
				PlayerReference.PipScript.brightlightduration += ItemType.NutritionalValue;
				if (PlayerReference.PipScript.brightstrength <= 1.16f)
				{
					PlayerReference.PipScript.brightstrength = 1.16f;
				}
			}
		}
		// Counts as resting only when both speed parts are under 0.002 and it touches ground,
		// platform or prop.
		if (Mathf.Abs(Rigidbody.velocity.x) < 0.002f && Mathf.Abs(Rigidbody.velocity.y) < 0.002f && (PhysicalCollider.IsTouchingLayers(LayerMask.GetMask("Ground")) || PhysicalCollider.IsTouchingLayers(LayerMask.GetMask("platform")) || PhysicalCollider.IsTouchingLayers(LayerMask.GetMask("prop"))))
		{
			stopped = true;
			base.gameObject.layer = 18;
		}
		if (PhysicalCollider.IsTouchingLayers(LayerMask.GetMask("enemy")) && ItemType.Sticky && stopped)
		{
			base.gameObject.layer = 18;
		}
		// t rises 3 per second, so the fade from start to end takes about a third of a second;
		// when alpha reaches 0 the object is destroyed below.
		if (stopped && timer > 45f && (!ItemType.Sticky || timer > 120f))
		{
			t += Time.fixedDeltaTime * 3f;
			SpriteRenderer.color = Color.Lerp(start, end, t);
		}
		if (stopped && eaten > 0 && t < 0.5f && ItemType.Sticky)
		{
			// A sticky item that starts being eaten jumps to half faded.
			t = 0.5f;
			timer = 50f;
		}
		if (SpriteRenderer.color.a <= 0f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		if (stopped && !stuckonmovingobject && !PhysicalCollider.IsTouchingLayers(LayerMask.GetMask("Ground")) && !PhysicalCollider.IsTouchingLayers(LayerMask.GetMask("platform")) && !PhysicalCollider.IsTouchingLayers(LayerMask.GetMask("prop")) && !ItemType.Sticky)
		{
			// A non-sticky item that lost its support falls again with its colour and layer
			// restored.
			Rigidbody.isKinematic = false;
			stopped = false;
			t = 0f;
			SpriteRenderer.color = start;
			base.gameObject.layer = 17;
		}
		if (timerattacktag > 0)
		{
			timerattacktag--;
		}
		// Uses the thrownrock tag while fast (|x| over 11.5 or |y| over 7.5), or after a throw
		// charged above 12 that has not bounced yet and still moves faster than 1.5. The
		// timerattacktag cooldown blocks this, and the food and striketarget tags are never
		// overwritten.
		if (((Mathf.Abs(Rigidbody.velocity.x) > 11.5f || Mathf.Abs(Rigidbody.velocity.y) > 7.5f) && timerattacktag == 0 && base.tag != "food" && base.tag != "striketarget") || (chargedstrength > 12f && bouncecount == 0 && Rigidbody.velocity.magnitude > 1.5f && timerattacktag == 0 && base.gameObject.tag != "food" && base.tag != "striketarget"))
		{
			base.tag = "thrownrock";
		}
		else if (base.tag != "food" && base.tag != "striketarget")
		{
			base.tag = "finished";
		}
		if (Rigidbody.velocity.x > 0f)
		{
			direction = 1;
		}
		else if (Rigidbody.velocity.x < 0f)
		{
			direction = -1;
		}
		_cachedVelocity = Rigidbody.velocity;
		// Example: velocity (6, -3) gives PushPower 3.
		PushPower = (Mathf.Abs(Rigidbody.velocity.x) + Mathf.Abs(Rigidbody.velocity.y)) / 3f;
		if (awayfromcamera)
		{
			// Off camera the timer gains an extra 200 per second, so the item fades five times
			// sooner.
			timer += Time.fixedDeltaTime * 200f;
		}
		if (stuckonmovingobject)
		{
			Rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
		}
		if (_maxDurTimer != null)
		{
			_maxDurTimer.update();
		}
	}

	private void onMaxDurComplete()
	{
		// Returns the item to the pool unless it is a sticky item that has stopped, which then
		// stays until it fades.
		if (!(ItemType != null) || !ItemType.Sticky || !stopped)
		{
			this.PooledRelease();
		}
	}

	public void TargetFood(bool pipDoneEating)
	{
		if (!ItemType.Stink)
		{
			// Stink items place pip's anchor 1.25 to pip's side of the item and 2.5 above it;
			// other items place it 0.25 above.
			PlayerReference.PipAnchorTransform.SetPosition2D(base.transform.position.x, base.transform.position.y + 0.25f);
		}
		else if (PlayerReference.PipTransform.position.x <= base.transform.position.x)
		{
			PlayerReference.PipAnchorTransform.SetPosition2D(base.transform.position.x - 1.25f, base.transform.position.y + 2.5f);
		}
		else
		{
			PlayerReference.PipAnchorTransform.SetPosition2D(base.transform.position.x + 1.25f, base.transform.position.y + 2.5f);
		}
	}

	private void OnBecameInvisible()
	{
		awayfromcamera = true;
	}

	private void OnBecameVisible()
	{
		awayfromcamera = false;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.layer == 9 && base.gameObject.tag == "food")
		{
			// Food stops colliding with that layer-9 collider for good.
			Physics2D.IgnoreCollision(base.gameObject.GetComponent<Collider2D>(), collision.collider);
		}
		if (!IsTracer)
		{
			if (collision.gameObject.layer != 9 && !stuckonmovingobject)
			{
				bouncecount++;
				AudioSource.pitch = 0.95f + UnityEngine.Random.Range(0f, 0.08f);
				// Volume example: velocity (5, 5) with SFX volume 1 gives 0.12 + 1.0 = 1.12.
				AudioSource.PlayOneShot(HitGroundSound, 0.12f + (Mathf.Abs(Rigidbody.velocity.y) / 10f + Mathf.Abs(Rigidbody.velocity.x) / 10f) * AudioSfxController.GetSfxVolume());
			}
			if (collision.gameObject.layer == 9)
			{
				AudioSource.PlayOneShot(HitEntitySound, 0.12f + (Mathf.Abs(Rigidbody.velocity.y) / 10f + Mathf.Abs(Rigidbody.velocity.x) / 10f) * AudioSfxController.GetSfxVolume());
			}
		}
		if (!(stopped || stuckonmovingobject))
		{
			if (ItemType.Sticky)
			{
				// Sticky items freeze in place on a plain surface. On layers 9 or 12, or on
				// moving_ground, they hinge to the parent rigidbody if one exists.
				bool flag = collision.gameObject.tag == "moving_ground";
				if (!flag && collision.gameObject.layer != 9 && collision.gameObject.layer != 12)
				{
					// A tracer that touches a trigger ends its prediction instead of sticking.
					if (IsTracer && collision.collider != null && collision.collider.isTrigger)
					{
						GetComponent<ThrowTracer>().Complete();
						return;
					}
					base.gameObject.layer = 18;
					Rigidbody.isKinematic = true;
					Rigidbody.velocity = new Vector2(0f, 0f);
					stopped = true;
				}
				else if ((collision.gameObject.layer == 9 || collision.gameObject.layer == 12) | flag)
				{
					if (IsTracer && collision.collider != null && collision.collider.isTrigger)
					{
						GetComponent<ThrowTracer>().Complete();
						return;
					}
					Rigidbody2D component = ((collision.gameObject != null) ? collision.gameObject.GetComponentInParent<Rigidbody2D>() : null);
					if (!IsTracer && component != null)
					{
						stickToRigidbody(component);
					}
					else
					{
						Rigidbody.isKinematic = true;
						Rigidbody.velocity = new Vector2(0f, 0f);
					}
					stopped = true;
				}
			}
			else if (!IsTracer && collision.gameObject.tag == "moving_ground" && base.transform.position.y > collision.transform.position.y && Rigidbody.velocity.y <= 0.01f)
			{
				Rigidbody2D component2 = collision.gameObject.GetComponentInParent<Rigidbody2D>();
				if (component2 != null)
				{
					stickToRigidbody(component2);
				}
				else
				{
					Rigidbody.isKinematic = true;
					Rigidbody.velocity = new Vector2(0f, 0f);
				}
				stopped = true;
			}
		}
	}

	private void stickToRigidbody(Rigidbody2D otherRigidbody)
	{
		stuckonmovingobject = true;
		if (_hingeJoint == null)
		{
			_hingeJoint = GetComponent<HingeJoint2D>();
		}
		_hingeJoint.enabled = true;
		_hingeJoint.connectedBody = otherRigidbody;
		// The anchor is the offset in the other body's frame, with signs flipped for mirrored
		// scale; offset (2, 1) on a body with x scale -1 gives (-2, 1).
		Vector2 vector = base.transform.position - otherRigidbody.transform.position;
		vector.x *= Mathf.Sign(otherRigidbody.transform.lossyScale.x);
		vector.y *= Mathf.Sign(otherRigidbody.transform.lossyScale.y);
		_hingeJoint.connectedAnchor = vector;
	}

	private void OnReturnToPool()
	{
		// Tracers go back to layer 16 and real items to layer 17. The max-duration timer is paused
		// until Throw calls resetAndStart.
		base.gameObject.layer = (IsTracer ? 16 : 17);
		stopped = false;
		stuckonmovingobject = false;
		awayfromcamera = false;
		t = 0f;
		eaten = 0;
		timer = 0f;
		bouncecount = 0;
		chaseSet = false;
		_wentOutsideBounds = false;
		Rigidbody.isKinematic = false;
		if (_hingeJoint != null)
		{
			_hingeJoint.enabled = false;
			_hingeJoint.connectedBody = null;
		}
		if (_maxDurTimer != null)
		{
			_maxDurTimer.Paused = true;
		}
	}
}
