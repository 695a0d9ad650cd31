using UnityEngine;

/// <summary>
/// Camera image effect for the brightness option. Gamma is the "BRIGHT" setting over
/// OptionsInitializer.BRIGHTNESS_DIVISOR, so the default setting of 10 gives 1 and changes nothing.
/// </summary>
public class GammaCorrectionEffect : MonoBehaviour {
	public Material GammaMaterial;
	public string GammaProperty = "_Gamma";

	/// <summary>
	/// Call after the brightness setting has been stored.
	/// </summary>
	public void UpdateGamma() {
		float gamma = PlayerPrefs.GetInt("BRIGHT", OptionsInitializer.DEFAULT_BRIGHTNESS) / OptionsInitializer.BRIGHTNESS_DIVISOR;
		if (GammaMaterial != null) {
			GammaMaterial.SetFloat(GammaProperty, gamma);
		}
	}
}
