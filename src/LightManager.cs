using System.Collections.Generic;
using UnityEngine;

// Token: 0x0200032E RID: 814
public class LightManager : MonoBehaviour, IPausable {
	// Token: 0x06001820 RID: 6176 RVA: 0x00051800 File Offset: 0x0004FA00
	private void Awake() {
		this._currentLights = new List<Light>();
		this._foundLights = new List<Light>();
		this._defaultIntensities = new List<float>();
		GlobalEvents.Listen("ROOM_SWITCH", this, this.onTransition);
	}

	// Token: 0x06001821 RID: 6177 RVA: 0x00051830 File Offset: 0x0004FA30
	public void OnObjectLoaded(GameObject go) {
		if (this.IgnoredLayers.ContainsLayer(go.layer)) {
			return;
		}
		// Fills the reused buffer; it is cleared after each use.
		go.GetComponentsInChildren<Light>(true, this._foundLights);
		if (this._foundLights.Count <= 0 || go.GetComponent<Firefly>() != null) {
			return;
		}
		// Lights outside the current room start dark and are raised during a room switch.
		bool flag = RoomLoadingManager.GetRoomOffsetForObject(go.transform) == null;
		for (int i = 0; i < this._foundLights.Count; i++) {
			Light light = this._foundLights[i];
			float intensity = light.intensity;
			// _currentLights and _defaultIntensities are parallel lists, so always add and remove
			// them together.
			this._currentLights.Add(light);
			this._defaultIntensities.Add(intensity);
			if (!flag) {
				light.intensity = 0f;
			}
		}
		this._foundLights.Clear();
	}

	// Token: 0x06001822 RID: 6178 RVA: 0x000518E4 File Offset: 0x0004FAE4
	private void FixedUpdate() {
		if (this._transitioning) {
			this._transitionT += Time.fixedDeltaTime;
			if (this._transitionT >= this.FadeDuration) {
				this._transitioning = false;
				this.endIntensityLerp();
				return;
			}
			this.updateIntensityLerp();
		}
	}

	// Token: 0x06001823 RID: 6179 RVA: 0x00051923 File Offset: 0x0004FB23
	private void onTransition(EventNotifier.Event e) {
		this._transitioning = true;
		this._transitionT = 0f;
	}

	// Token: 0x06001824 RID: 6180 RVA: 0x0005193C File Offset: 0x0004FB3C
	private void updateIntensityLerp() {
		// Each tick moves intensity by default*step/FadeDuration, so a full fade takes
		// FadeDuration, 1 s by default.
		float d = Time.fixedDeltaTime / this.FadeDuration;
		// Walks backwards so removing destroyed lights does not skip entries.
		for (int i = this._currentLights.Count - 1; i >= 0; i--) {
			Light light = this._currentLights[i];
			if (light == null) {
				this._currentLights.RemoveAt(i);
				this._defaultIntensities.RemoveAt(i);
			} else if (RoomLoadingManager.GetRoomOffsetForObject(light.transform) == null) {
				light.intensity = light.intensity.Approach(this._defaultIntensities[i], this._defaultIntensities[i] * d);
			} else {
				light.intensity = light.intensity.Approach(0f, this._defaultIntensities[i] * d);
			}
		}
	}

	// Token: 0x06001825 RID: 6181 RVA: 0x00051A00 File Offset: 0x0004FC00
	private void endIntensityLerp() {
		// Snaps every light to its final value in case stepping left it short.
		for (int i = this._currentLights.Count - 1; i >= 0; i--) {
			Light light = this._currentLights[i];
			if (light == null) {
				this._currentLights.RemoveAt(i);
				this._defaultIntensities.RemoveAt(i);
			} else if (RoomLoadingManager.GetRoomOffsetForObject(light.transform) == null) {
				light.intensity = this._defaultIntensities[i];
			} else {
				light.intensity = 0f;
			}
		}
	}

	// Token: 0x0400EA18 RID: 59928
	public LayerMask IgnoredLayers;

	// Token: 0x0400EA19 RID: 59929
	public float FadeDuration = 1f;

	// Token: 0x0400EA1A RID: 59930
	private List<Light> _currentLights;

	// Token: 0x0400EA1B RID: 59931
	private List<float> _defaultIntensities;

	// Token: 0x0400EA1C RID: 59932
	private List<Light> _foundLights;

	// Token: 0x0400EA1D RID: 59933
	private bool _transitioning;

	// Token: 0x0400EA1E RID: 59934
	private float _transitionT;
}
