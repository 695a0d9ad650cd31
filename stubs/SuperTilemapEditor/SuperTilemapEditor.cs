// Stand-in for the SuperTilemapEditor package (namespace CreativeSpore.SuperTilemapEditor); only what the game calls: a
// tilemap whose visibility can be switched, and the tileset asset type. Tiles themselves are not here.
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
	public class STETilemap : MonoBehaviour
	{
		public bool IsVisible { get; set; } = true;
	}

	public class Tileset : ScriptableObject { }
}
