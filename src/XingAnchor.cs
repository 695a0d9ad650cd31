/*
 * Moves this anchor along a PathObject during physics steps. BeginStrikePath or BeginSparkPath
 * sets the path, duration and direction, and FixedUpdate samples the path position as time passes.
 * Once elapsed time passes the duration, the path is cleared and PathCompleteCallback runs. Sleep
 * and the RESET_ENEMY event put the anchor and paths back at their local origin.
 */
using UnityEngine;
using UnityEngine.Events;

public class XingAnchor : MonoBehaviour, IPausable {
	public delegate void PathCompleteDelegate();


	public PathObject StrikePath;
	public PathObject SparkPath;
	public Rigidbody2D Rigidbody;
	public PathCompleteDelegate PathCompleteCallback;
	
	private PathObject _currentPath;
	private float _t;
	private float _durationMult;
	private float _totalDuration;
	private int _dir;

    void Start()
    {
		var notifier = GetComponentInParent<EventNotifier>();
		if (notifier != null)
		{
			notifier.Listen("RESET_ENEMY", this, OnEnemyReset);
		}
    }
	
	public void BeginStrikePath(float duration, int dir)
	{
		beginPath(StrikePath, duration, dir);
	}
	
	public void BeginSparkPath(float duration, int dir)
	{
		beginPath(SparkPath, duration, dir);
	}

	public void WakeUp()
	{
		_currentPath = null;
	}
	
	public void Sleep()
	{
		_currentPath = null;
		if (StrikePath != null) {
			StrikePath.transform.SetLocalPosition2D(0.0f, 0.0f);
		}
		if (SparkPath != null) {
			SparkPath.transform.SetLocalPosition2D(0.0f, 0.0f);
		}
		Rigidbody.velocity = Vector2.zero;
	}
	
	public void ReleaseAnchor()
	{
	}
	
	public void AttachAnchor(Vector2 position)
	{
		transform.SetPosition2D(position);
	}

	void FixedUpdate() 
	{
		if (_currentPath != null) {
			_t += Time.fixedDeltaTime;
			transform.SetPosition2D(_currentPath.GetPositionAtTime(_t, _durationMult, _dir));
			// Runs one step after the duration is exceeded, so the final sample may be slightly
			// past the path's end.
			if (_t > _totalDuration) {
				WakeUp();
				if (PathCompleteCallback != null) {
					PathCompleteCallback();
				}
			}
		}
	}
	
	public void OnEnemyReset(EventNotifier.Event e)
	{
		transform.SetLocalPosition2D(0.0f, 0.0f);
		Sleep();
	}

    void beginPath(PathObject path, float duration, int dir)
    {
        Rigidbody.velocity = Vector2.zero;
        _dir = dir;
        _currentPath = path;
		_currentPath.transform.SetPosition2D(transform.position);
        // Scales path time to the requested duration, e.g. a 2-second path run in 1 second gives
        // 0.5.
        _durationMult = duration / _currentPath.TotalDuration;
        _totalDuration = duration;
        _t = 0.0f;
    }
}
