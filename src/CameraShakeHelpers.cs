using UnityEngine;

public static class CameraShakeHelpers {
	/// <summary>
	/// Offset in world units per point of impact at the start of a shake.
	/// </summary>
	private const float OFFSET_PER_IMPACT = 0.04f;
	private const float DURATION_PER_IMPACT = 0.1f;

	/// <summary>
	/// Shakes the camera by an amount and for a time that grow with impact; a stronger shake
	/// replaces a weaker running one. Nothing happens without a camera, or with the "CAM_SHAKE"
	/// option set to 0.
	/// </summary>
	public static void ShakeWithImpact(Camera cam, float impact) {
		if (cam == null || impact <= 0f || PlayerPrefs.GetInt("CAM_SHAKE", 1) == 0) {
			return;
		}
		Shaker shaker = cam.GetComponent<Shaker>();
		if (shaker == null) {
			shaker = cam.gameObject.AddComponent<Shaker>();
		}
		shaker.Begin(impact);
	}

	/// <summary>
	/// Moves the camera by a random offset every frame, shrinking to nothing over the shake. The
	/// last offset is taken back before the next one is applied, so whatever else moves the camera
	/// is kept.
	/// </summary>
	private class Shaker : MonoBehaviour {
		private float _impact;
		private float _duration;
		private float _t;
		private Vector3 _offset;

		public void Begin(float impact) {
			if (_t < _duration && impact < _impact * (1f - _t / _duration)) {
				return;
			}
			_impact = impact;
			_duration = impact * DURATION_PER_IMPACT;
			_t = 0f;
			enabled = true;
		}

		private void LateUpdate() {
			transform.localPosition -= _offset;
			_offset = Vector3.zero;
			if (_t >= _duration) {
				// Idle until the next shake.
				enabled = false;
				return;
			}
			_t += Time.deltaTime;
			float strength = _impact * OFFSET_PER_IMPACT * Mathf.Clamp01(1f - _t / _duration);
			_offset = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
			transform.localPosition += _offset;
		}
	}
}
