/*
 * Switches a camera between drawing straight to the screen and drawing into a fixed RenderTexture,
 * following the LOCK_RES preference. The setting is applied in Awake and again whenever an
 * "OPTION" event names LOCK_RES, and the optional display object is shown only while the texture
 * is in use.
 */
using UnityEngine;

public class LockCameraResolution : MonoBehaviour {
    public Camera CameraToLock;
    public RenderTexture LockedResTexture;

    [Tooltip("UI object that displays the LockedResTexture for this cameras locked res render.")]
    public GameObject TextureDisplayObject;
    
    public Rect UnlockedViewportRect;
    public Rect LockedViewportRect;
	
	private void Awake () {
	    updateValue();
		GlobalEvents.Listen("OPTION", this, onOptionChanged);
	}

	private void onOptionChanged(EventNotifier.Event e) {
		// Every event sent under "OPTION" must be an OptionsValueChangedEvent for this cast to
		// yield a value.
		string o = (e as OptionsValueChangedEvent).OptionName;
		if (o == "LOCK_RES") {
			updateValue();
		}
	}
	
	private void updateValue() {
	    switch (PlayerPrefs.GetInt("LOCK_RES", 0)) {
			case (int)OptionsManager.LockResolution.Off:
			// Any stored value other than On, recognized or not, falls back to unlocked rendering.
			default:
                CameraToLock.targetTexture = null;
                CameraToLock.rect = UnlockedViewportRect;
	
	            if (TextureDisplayObject != null) {
	                TextureDisplayObject.SetActive(false);
	            }
	            break;
            case (int)OptionsManager.LockResolution.On:
                CameraToLock.rect = LockedViewportRect;
                CameraToLock.targetTexture = LockedResTexture;
                
                if (TextureDisplayObject != null) {
                    TextureDisplayObject.SetActive(true);
                }
	            break;
        }
	}
}
