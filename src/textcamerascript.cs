/*
 * Replaces the camera's render target with a point-filtered texture that is the full screen width
 * and 17/18 of the screen height, and shows it on a RawImage. For example, a height of 1080 gives
 * 1020.
 */
using UnityEngine;
using UnityEngine.UI;

public class textcamerascript : MonoBehaviour
{
	void Start()
	{
		if(Camera.targetTexture != null)
		{
			Camera.targetTexture.Release();
		}
		
		RenderTexture tex = new RenderTexture(Screen.width, Mathf.RoundToInt(Screen.height*17.0f/18.0f), 0);
		tex.filterMode = FilterMode.Point;
		
		Camera.targetTexture = tex;
		rawimage.texture = tex;
	}
	public Camera Camera;
	public RawImage rawimage;
}
