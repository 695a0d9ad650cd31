// Stand-in for Unity's renderer components (the engine is not here and draws nothing): Renderer, SpriteRenderer,
// MeshRenderer, MeshFilter, TrailRenderer and SpriteMask keep what they are given.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _material;
		[System.NonSerialized] bool _own;

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return _material; } set { _material = value; _own = false; } }
		/// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (_material != null && !_own) _material = new Material(_material) { name = _material.name + " (Instance)" };
				_own = true;
				return _material;
			}
			set { _material = value; _own = true; }
		}
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer { }

	public class SpriteMask : Renderer
	{
		public Sprite sprite { get; set; }
		public float alphaCutoff { get; set; } = 0.2f;
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}
}
