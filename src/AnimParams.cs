using UnityEngine;

/// <summary>
/// Wrappers that read and write one named parameter of an Animator through a Value property.
/// </summary>
public static class AnimParams {

	public class Bool {
		private readonly Animator _animator;
		private readonly string _name;

		public Bool(Animator animator, string name) {
			_animator = animator;
			_name = name;
		}

		public bool Value {
			get { return _animator.GetBool(_name); }
			set { _animator.SetBool(_name, value); }
		}
	}

	public class Float {
		private readonly Animator _animator;
		private readonly string _name;

		public Float(Animator animator, string name) {
			_animator = animator;
			_name = name;
		}

		public float Value {
			get { return _animator.GetFloat(_name); }
			set { _animator.SetFloat(_name, value); }
		}
	}

	/// <summary>
	/// Writes one value to the same float parameter on several animators.
	/// </summary>
	public class MultiAnimatorFloat {
		private readonly Float[] _floats;

		public MultiAnimatorFloat(params Float[] floats) {
			_floats = floats;
		}

		public float Value {
			set {
				for (int i = 0; i < _floats.Length; i++) {
					_floats[i].Value = value;
				}
			}
		}
	}

	/// <summary>
	/// A Bool that flips back once its duration has run out. Update must be called every fixed
	/// step; Complete flips it back at once, and does nothing when the timer is not running.
	/// </summary>
	public class TimedBool : Bool {
		private readonly Timer _timer;
		private bool _startValue;

		public TimedBool(Animator animator, string name, float duration) : base(animator, name) {
			_timer = new Timer(duration, false, false, onTimerComplete);
		}

		public void ResetAndStart(bool value) {
			_startValue = value;
			Value = value;
			_timer.resetAndStart();
		}

		public void Update() {
			_timer.update();
		}

		public void Complete() {
			if (_timer.IsRunning) {
				_timer.complete();
			}
		}

		private void onTimerComplete() {
			Value = !_startValue;
		}
	}
}
