/*
 * Asset grouping TilemapSet assets into one array.
 */
using CreativeSpore.SuperTilemapEditor;

using UnityEngine;

public class TilemapSetCollection : ScriptableObject
{
    public TilemapSet[] TilemapSets;
}
