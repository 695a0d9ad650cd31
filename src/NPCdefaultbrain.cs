/*
 * Drives a generic walker that either idles or walks left or right for three seconds at a time.
 * Jumper triggers launch it, and traps, pips and thrown items knock it back. FixedUpdate returns
 * it from the jump state to normal once it is grounded again.
 */
using UnityEngine;

public class NPCdefaultbrain : NPCBrain
{
	protected override void Awake()
	{
		base.Awake();
		AddAction(new DoActionDelegate(emptyAction), 0, -1);
		AddAction(new DoActionDelegate(moveLeftAction), 1, -1);
		AddAction(new DoActionDelegate(moveRightAction), 1, -1);
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (_npcid.state == State.jump && _moveForward.grounded)
		{
			_npcid.state = State.normal;
		}
	}

	private void moveLeftAction()
	{
		_moveForward.dir = -1;
		_moveForward.speed = 1.5f;
		// The walker moves at 1.5 for 3 s before the next action is chosen.
		ActionDelay = 3f;
	}

	private void moveRightAction()
	{
		_moveForward.dir = 1;
		_moveForward.speed = 1.5f;
		ActionDelay = 3f;
	}

	protected override bool AdditionalTriggerReactions(GameObject target)
	{
		if (target.gameObject.tag == "jumper" && _moveForward.grounded)
		{
			monsteraction component = target.GetComponent<monsteraction>();
			if (component != null)
			{
				_moveForward.dir = component.jump_direction;
				// The launch uses an upward velocity of 25 and a forward speed of 4.3 in the
				// jumper's direction. Grounded is cleared so FixedUpdate does not immediately end
				// the jump state.
				_moveForward.rigi.velocity = new Vector2(0f, 25f);
				_moveForward.speed = 4.3f;
				_moveForward.deceleration = 1f;
				_npcid.state = State.jump;
				_moveForward.grounded = false;
			}
		}
		return base.AdditionalTriggerReactions(target);
	}

	public override void OnHitByTrap(GameObject trapObject)
	{
		base.OnHitByTrap(trapObject);
		NPCID component = trapObject.GetComponent<NPCID>();
		if (component.explosion_power != 0f)
		{
			Vector3 vector = new Vector3(trapObject.transform.position.x, trapObject.transform.position.y - 1.8f, 0f);
			AddExplosionForce(_moveForward.rigi, component.explosion_power * 100f, vector, component.explosion_radius);
		}
		ActionDelay = 2f;
		_moveForward.rigi.velocity = new Vector2(0f, _moveForward.rigi.velocity.y);
		// The negative speed pushes the walker away from the trap; for a trap on the right, dir is
		// 1 and speed is -3 times pushmultiplier.
		_moveForward.dir = ((trapObject.transform.position.x < base.transform.position.x) ? (-1) : 1);
		_moveForward.speed = -3f * component.pushmultiplier;
		_moveForward.deceleration = 0.5f;
	}

	public override void HitByPip(GameObject target)
	{
		base.HitByPip(target);
		// The walker takes the pip sprite's facing: flipX true gives -1.
		_moveForward.dir = (target.GetComponentInChildren<SpriteRenderer>().flipX ? (-1) : 1);
	}

	public override void HitByThrowable(thrownitem throwable)
	{
		base.HitByThrowable(throwable);
		// The direction points toward the item and the negative speed pushes away from it; for
		// example, PushPower 2 gives a speed of -2.2.
		_moveForward.dir = ((throwable.transform.position.x > base.transform.position.x) ? 1 : (-1));
		_moveForward.speed = throwable.PushPower * -1.1f;
	}

	private void OnLookAtHero()
	{
		// This method is invoked by name from outside this class.
		_moveForward.dir = ((PlayerReference.Transform.position.x < base.gameObject.transform.position.x) ? (-1) : 1);
	}
}
