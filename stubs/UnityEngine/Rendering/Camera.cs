// Stand-in for Unity's Camera and UnityEngine.Rendering's command buffers (the engine is not here and renders nothing):
// a camera keeps its settings and maps points with an orthographic projection over the screen or its target texture.
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
	[System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public sealed class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
		/// <summary>The camera rendering right now: none, as nothing renders here.</summary>
		public static Camera current { get { return null; } }

		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }

		/// <summary>The target texture's size, else the screen's.</summary>
		Vector2 TargetSize { get { return targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height); } }
		public int pixelWidth { get { return Mathf.RoundToInt(TargetSize.x * rect.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(TargetSize.y * rect.height); } }
		Rect pixelRect { get { Vector2 size = TargetSize; return new Rect(rect.x * size.x, rect.y * size.y, pixelWidth, pixelHeight); } }
		float? _aspect;
		/// <summary>The pixel rect's width over height, until one is set.</summary>
		public float aspect { get { return _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); } set { _aspect = value; } }

		// Nothing renders here, so the buffer is never run.
		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) { }

		/// <summary>0..1 across the view, z the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(0.5f + v.x / (2f * orthographicSize * aspect), 0.5f + v.y / (2f * orthographicSize), v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var v = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
			return transform.position + transform.rotation * v;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum CameraEvent { BeforeDepthTexture = 0, AfterDepthTexture = 1, BeforeDepthNormalsTexture = 2, AfterDepthNormalsTexture = 3, BeforeGBuffer = 4, AfterGBuffer = 5, BeforeLighting = 6, AfterLighting = 7, BeforeFinalPass = 8, AfterFinalPass = 9, BeforeForwardOpaque = 10, AfterForwardOpaque = 11, BeforeImageEffectsOpaque = 12, AfterImageEffectsOpaque = 13, BeforeSkybox = 14, AfterSkybox = 15, BeforeForwardAlpha = 16, AfterForwardAlpha = 17, BeforeImageEffects = 18, AfterImageEffects = 19, AfterEverything = 20 }
	public enum BuiltinRenderTextureType { CurrentActive = 1, CameraTarget = 2, Depth = 3, DepthNormals = 4, ResolvedDepth = 5, GBuffer0 = 10, GBuffer1 = 11, GBuffer2 = 12, GBuffer3 = 13, Reflections = 14, MotionVectors = 15 }

	/// <summary>Names nothing here: the commands that take it are dropped.</summary>
	public struct RenderTargetIdentifier
	{
		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return default; }
	}

	/// <summary>Records nothing to draw: commands are dropped, as nothing renders here.</summary>
	public class CommandBuffer
	{
		public string name { get; set; } = "";
		public void Clear() { }
		public void SetRenderTarget(RenderTargetIdentifier rt) { }
		public void SetGlobalTexture(string name, RenderTargetIdentifier value) { }
		public void SetGlobalFloat(string name, float value) { }
		public void SetGlobalVector(string name, Vector4 value) { }
		public void SetGlobalColor(string name, Color value) { }
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) { }
	}
}
