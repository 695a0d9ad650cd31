/*
 * Ties a skeleton's head to the most recent skeleton body with a spring joint. While the body
 * exists, the head mirrors the body's sprite flip and fires an idle change trigger after each
 * random interval. Once the body is gone, the head is launched with DeathVelocity and gravity.
 */
using UnityEngine;

public class NemahSkeletonHead : MonoBehaviour, IPausable
{
	public Vector2 DeathVelocity;
	public float DeathGravity = 6f;
	public Vector2 IdleAnimDurationRange;
	
	private SpriteRenderer _ourRenderer;
	private Animator _animator;
	private SpringJoint2D _joint;
	private GameObject _connectedBody;
	private SpriteRenderer _connectedRenderer;
	private bool _dying;
	private bool _initialized;
	private Timer _idleAnimCycleTimer;
	
	private const string CHANGE_IDLE_PARAM = "change_idle";
	
	private void Awake()
	{
		_ourRenderer = GetComponent<SpriteRenderer>();
		_animator = GetComponent<Animator>();
		_idleAnimCycleTimer = new Timer(Random.Range(IdleAnimDurationRange.x, IdleAnimDurationRange.y), false, true, null);
	}
	
	private void FixedUpdate ()
	{
		// Setup is retried every physics step, with a warning each time, until the flow handler
		// and its skeleton both exist.
		if(!_initialized)
		{
			if(NemahBossFlowHandler.Instance == null)
			{
				Debug.LogWarning("NemahSkeletonHead.FixedUpdate(): NemahBossFlowHandler.Instance is null");
				return;
			}
			_connectedBody = NemahBossFlowHandler.Instance.MostRecentSkeleton;
			if(_connectedBody == null)
			{
				Debug.LogWarning("NemahSkeletonHead.FixedUpdate(): _connectedBody is null");
				return;
			}
			_connectedRenderer = _connectedBody.GetComponent<SpriteRenderer>();
			_joint = GetComponent<SpringJoint2D>();
			_joint.connectedBody = _connectedBody.GetComponent<Rigidbody2D>();
			_initialized = true;
		}
		
		// Unity's null comparison also becomes true after the connected body is destroyed.
		if(_connectedBody == null)
		{
			if(!_dying)
			{
				_dying = true;
				Rigidbody2D rigidbody = GetComponent<Rigidbody2D>();
				Vector2 velocity = DeathVelocity;
				// Both velocity components are negated together half of the time.
				velocity *= Random.value < .5f ? -1 : 1;
				rigidbody.velocity = velocity;
				rigidbody.gravityScale = DeathGravity;
				rigidbody.drag = 0.1f;
				rigidbody.angularDrag = 0.1f;
			}
		}
		else
		{
			_ourRenderer.flipX = _connectedRenderer.flipX;
			
			_idleAnimCycleTimer.update();
			if(_idleAnimCycleTimer.Completed)
			{
				_animator.SetTrigger(CHANGE_IDLE_PARAM);
				// A fresh random duration is picked for every idle cycle.
				_idleAnimCycleTimer.reset(Random.Range(IdleAnimDurationRange.x, IdleAnimDurationRange.y));
				_idleAnimCycleTimer.start();
			}
		}
	}
}
