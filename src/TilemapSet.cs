/*
 * Asset listing tilesets, each paired with the sorting layer and order to draw it with.
 */
using CreativeSpore.SuperTilemapEditor;

using UnityEngine;

public class TilemapSet : ScriptableObject
{
    [System.Serializable]
    public class TilesetData
    {
        public Tileset Tileset;
        public string SortingLayer;
        public int SortingOrder;
    }

    public TilesetData[] Tilesets;
}
