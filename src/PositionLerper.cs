/*
 * Eases this object's world, local or anchored UI position toward a target over a duration,
 * advancing one fixed time step per FixedUpdate. The start point is wherever the object is when
 * BeginLerp is called. On completion, or at an optional early cut-off, it stops and calls
 * LerpCompleteCallback. Halt stops without the callback.
 */
using NaughtyAttributes;
using UnityEngine;

public class PositionLerper : MonoBehaviour, IPausable {
	public Easing.Function EasingFunction;
	public Easing.Flow EasingFlow;
	public PositionType PositionUpdateType;

	public bool CutOffEarly;

	[ShowIf("CutOffEarly")]
	public float CutOffAmt;

	public LerpCompleteDelegate LerpCompleteCallback;

	private RectTransform _rectTransform;
	private Easing.EasingDelegate _easingFunction;
	private Vector2 _start, _target;
	private float _t, _duration;
	private bool _isLerping;

	public bool IsRunning {
		get => _isLerping;
	}

	public enum PositionType {
		Global,
		Local,
		Anchored
	}

	void Awake() {
		// The easing function is cached here, so call RebuildFunction after changing
		// EasingFunction or EasingFlow at run time.
		_easingFunction = Easing.GetFunction(EasingFunction, EasingFlow);
	}

	public void BeginLerp(Vector2 targetPosition, float duration) {
		_isLerping = true;
		switch (PositionUpdateType) {
			case PositionType.Global:
				_start = transform.position;
				break;
			case PositionType.Local:
				_start = transform.localPosition;
				break;
			case PositionType.Anchored:
				// Anchored mode needs a RectTransform. It is fetched only here, and FixedUpdate
				// relies on it.
				_rectTransform = transform as RectTransform;
				_start = _rectTransform.anchoredPosition;
				break;
		}
		_target = targetPosition;
		_t = 0.0f;
		_duration = duration;
	}

	public void RebuildFunction() {
		_easingFunction = Easing.GetFunction(EasingFunction, EasingFlow);
	}

	void FixedUpdate() {
		if (_isLerping) {
			// For example, with a duration of 1 and a CutOffAmt of 0.2, the lerp ends once _t
			// reaches 0.8, without writing the final position.
			if (CutOffEarly && _t / _duration >= 1.0f - CutOffAmt) {
				_isLerping = false;
				if (LerpCompleteCallback != null) {
					LerpCompleteCallback();
				}
				return;
			}

			Vector2 pos;
			// The position is sampled before _t advances, so the first step writes the start
			// point. A zero duration snaps straight to the target on the first step.
			if (_t < _duration) {
				pos = _start.EaseTowards(_target, _t, _duration, _easingFunction);
				_t += Time.fixedDeltaTime;
			} else {
				pos = _target;
				_isLerping = false;
				if (LerpCompleteCallback != null) {
					LerpCompleteCallback();
				}
			}

			switch (PositionUpdateType) {
				case PositionType.Global:
					transform.SetPosition2D(pos.x, pos.y);
					break;
				case PositionType.Local:
					transform.SetLocalPosition2D(pos.x, pos.y);
					break;
				case PositionType.Anchored:
					_rectTransform.SetAnchoredPos(pos.x, pos.y);
					break;
			}
		}
	}

	public void ApplyOffset(Vector2 offset) {
		if (_isLerping) {
			// Shifting both ends moves the whole path while keeping the progress made so far.
			_start += offset;
			_target += offset;
		}
	}

	public void Halt() {
		_isLerping = false;
	}

	public delegate void LerpCompleteDelegate();
}
