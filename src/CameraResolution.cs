using UnityEngine;

public class CameraResolution : MonoBehaviour
{ 	//hoe tzelvje resolutie werkt dan andre? 
	
	public Vector2 nativeresolution = new Vector2 (240, 160);
	public static float pixelstounits = 1f;
	public static float scale = 1f;
	
	
	void Awake()
	{
		Camera lCamera = GetComponent<Camera> ();
		
		if (lCamera.orthographic) {
			// Screen-height scale against the 160-pixel native height, e.g. 1080 gives 6.75 times
			// 70 = 472.5.
			scale = Screen.height / nativeresolution.y * 70; 	
			// Static, so each Awake sets the value from scale rather than compounding
			// it.
			pixelstounits = scale;
			lCamera.orthographicSize = (Screen.height / 2.0f) / pixelstounits;
		}
	}
}
