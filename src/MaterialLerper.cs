using UnityEngine;

/// <summary>
/// After BeginLerp, moves one float property of Material from StartValue to EndValue over
/// Duration seconds, for example the fade of a death material.
/// </summary>
public class MaterialLerper : MonoBehaviour, IPausable {
	public Material Material;
	public string PropertyName = "_Fade";
	public float StartValue;
	public float EndValue = 1f;
	public float Duration = 1f;

	private float _t;
	private bool _lerping;

	public void BeginLerp() {
		_t = 0f;
		_lerping = true;
		Material.SetFloat(PropertyName, StartValue);
	}

	private void FixedUpdate() {
		if (!_lerping) {
			return;
		}
		_t += Time.fixedDeltaTime;
		// A zero duration jumps to the end value on the first step.
		float progress = Duration > 0f ? _t / Duration : 1f;
		Material.SetFloat(PropertyName, Mathf.Lerp(StartValue, EndValue, progress));
		_lerping = progress < 1f;
	}
}
