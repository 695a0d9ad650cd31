/*
 * After a delay that starts on its first physics step, bends a projectile's flight either by
 * switching on gravity or by easing its z rotation toward a target angle while keeping its speed.
 * The first FixedUpdate records speed and direction and starts the delay timer. Later steps
 * advance that timer and, once it completes, run the chosen turn style until _hasTurned is set.
 * OnReturnToPool clears the flags, so a pooled projectile samples its velocity again on its next
 * step.
 */
using UnityEngine;

public class ProjectileTurnDownwards : MonoBehaviour, IPausable
{
	public Rigidbody2D Rigidbody;
	public float Delay = 1f;
	public float TurnDuration = 0.25f;
	public float TargetRot = -90f;
	public float TurnGravityScale = 10f;
	
	public TurnType TurnStyle;
	
	public Easing.Flow EasingFlow;
	public Easing.Function EasingFunction;
	
	private Timer _delayTimer;
	
	private float _turnT;
	private float _defaultRot;
	private bool _hasInitialized;
	private bool _hasTurned;
	
	private Easing.EasingDelegate _easingDelegate;
	private float _speed;
	private Vector2 _initialVNorm;
	
	private void Awake()
	{
		_defaultRot = transform.eulerAngles.z;
		
		_easingDelegate = Easing.GetFunction(EasingFunction, EasingFlow);
	}
	
	private void FixedUpdate()
	{
		if (!_hasInitialized)
		{
			_hasInitialized = true;
			// Speed and direction are sampled once per use; the rotation turn rebuilds velocity
			// from them on every step.
			_speed = Rigidbody.velocity.magnitude;
			_initialVNorm = Rigidbody.velocity.normalized;
			
			if (_delayTimer == null)
				_delayTimer = new Timer(Delay, false, true, null);
			else
			{
				_delayTimer.reset(Delay);
				_delayTimer.start();
			}
		}
		else
		{
			_delayTimer.update();
			
			if (!_hasTurned && _delayTimer.Completed)
			{
				// _turnT grows only after the delay completes, so it measures time into the turn
				// itself and is what the easing and TurnDuration compare against.
				_turnT += Time.fixedDeltaTime;
				
				switch (TurnStyle)
				{
					case TurnType.Gravity:
						updateTurnGravity();
						break;
					
					case TurnType.Rotation:
						updateTurnRot();
						break;
				}
			}
		}
	}
	
	private void OnReturnToPool()
	{
		_hasInitialized = false;
		_hasTurned = false;
		_turnT = 0;
		
		// Gravity is zeroed here because the Gravity style leaves TurnGravityScale on the body.
		Rigidbody.gravityScale = 0;
	}
	
	private void updateTurnGravity()
	{
		Rigidbody.gravityScale = TurnGravityScale;
		_hasTurned = true;
	}
	
	private void updateTurnRot()
	{
		float rot;
		
		if (_turnT >= TurnDuration)
		{
			rot = TargetRot;
			_hasTurned = true;
		}
		else
			rot = _easingDelegate(_turnT, _defaultRot, TargetRot - _defaultRot, TurnDuration);
		
		transform.eulerAngles = new Vector3(0, 0, rot);
		// The original direction is rotated by the angle turned so far and rescaled to the sampled
		// speed. For example, with a starting angle of 0 and a current rot of -30, the argument is
		// 30.
		Rigidbody.velocity = _initialVNorm.VectorAtAngle(_defaultRot - rot) * _speed;
	}
	
        public enum TurnType { Gravity, Rotation }
}
