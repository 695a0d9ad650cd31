/*
 * Assigns Texture as the main texture of this object's renderer material once, at Start.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class MeshTexture : MonoBehaviour {
	public Texture2D Texture;
	public bool SharedMaterial;
	
	void Start () {
		if (!SharedMaterial)
		{
			// Renderer.material gives this renderer its own copy; sharedMaterial edits reach every
			// renderer using that material.
			GetComponent<MeshRenderer>().material.mainTexture = Texture;	
		}
		else
		{
			GetComponent<MeshRenderer>().sharedMaterial.mainTexture = Texture;
		}
	}
}
