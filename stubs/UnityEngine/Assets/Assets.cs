// Stand-in for Unity's asset types (the engine is not here and renders nothing): Sprite, Texture, Texture2D,
// RenderTexture, Material, Shader, Font and Mesh, kept as plain data.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		/// <summary>
		/// Release does nothing in this stub; Unity frees the render texture's hardware resources.
		/// </summary>
		public void Release() { }
	}

	public class Sprite : Object
	{
		public Rect rect { get; set; }
		public Vector2 pivot { get; set; }
		public float pixelsPerUnit { get; set; } = 100f;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
		/// <summary>
		/// Any name gives a new Shader here, unlike Unity, whose Find returns null when no shader
		/// has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name)
		{
			if (!_ids.TryGetValue(name, out int id)) _ids[name] = id = _ids.Count + 1;
			return id;
		}
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; name = source.name; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		// Nothing reads shader values here.
		public void SetFloat(string name, float value) { }
		public void SetFloat(int nameID, float value) { }
	}

	public class Font : Object { }

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }
	}
}
