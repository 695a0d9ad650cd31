// Part of the Unity engine stand-in: GameObject.CreatePrimitive (nothing is drawn, so a primitive is its components).
namespace UnityEngine
{
	public sealed partial class GameObject
	{
		/// <summary>A GameObject with a MeshFilter (holding a mesh named after the primitive) and a MeshRenderer.</summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}
}
