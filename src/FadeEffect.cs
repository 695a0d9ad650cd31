using UnityEngine;

/// <summary>
/// A short-lived particle: its sprite fades out while timer counts down, then it is released (back
/// to its pool, or destroyed). A timer set longer than the authored one keeps it opaque until the
/// authored time remains.
/// </summary>
public class FadeEffect : MonoBehaviour, IPausable {
	public float timer = 1f;

	private float _duration;
	private SpriteRenderer _renderer;
	private Color _color;

	private void Awake() {
		_duration = timer;
		_renderer = GetComponent<SpriteRenderer>();
		if (_renderer != null) {
			_color = _renderer.color;
		}
	}

	private void FixedUpdate() {
		timer -= Time.fixedDeltaTime;
		if (_renderer != null) {
			Color c = _color;
			c.a *= _duration > 0f ? Mathf.Clamp01(timer / _duration) : 0f;
			_renderer.color = c;
		}
		if (timer <= 0f) {
			this.PooledRelease();
		}
	}

	private void OnReturnToPool() {
		timer = _duration;
		if (_renderer != null) {
			_renderer.color = _color;
		}
	}
}
