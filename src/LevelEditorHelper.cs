/*
 * Holds level-editing constants and a fixed list of world map names, and defines
 * LoadedScenesStruct, which tracks one center scene plus up to four adjacent scenes in nullable
 * slots. MoveCenter swaps the chosen neighbour into the middle and keeps the old center as the
 * opposite neighbour. It then empties the other three slots, and GetAllScenes and HasSceneNamed
 * read whatever slots remain filled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class LevelEditorHelper : MonoBehaviour
{
    public string WorldMapName = "WorldNew";
    public string SavePointUnlockKey;

    public const string SharedSceneName = "RoomSwitchShared";
    public const int WorldGridSpaceSize = 20;

    public const string SCENE_PATH = "Assets/scenes/";
    public const string SCENE_SUFFIX = ".unity";

    public const string SAVE_POINT_NAME = "campfire";
    public const string OTHER_SAVE_POINT_NAME = "campfire_seatleft";
    public const string FD_SAVE_POINT_NAME = "campfire FD Variant";
    public const string OTHER_FD_SAVE_POINT_NAME = "campfire FD";

    private const bool AUTO_WRITE_SAVE_POINTS = false;

    private static LevelEditorHelper _instance;

    /// <summary>
    /// Builds a new array on every call, so a caller may change the returned array without
    /// affecting later calls.
    /// </summary>
    public static string[] MapNameValues()
    {
        return new string[]
        {
            "WorldNew",
            "FinalDungeon",
            "FinalEscape"
        };
    }

    public static void OnPlay()
    {

    }

    public static void OnStop()
    {

    }
}

/// <summary>
/// A null slot means no scene is held in that direction. Because this is a struct, calling
/// MoveCenter on a copy, such as one returned by a property, leaves the original unchanged.
/// </summary>
public struct LoadedScenesStruct
{
    public Scene? CenterScene;
    public Scene? UpScene;
    public Scene? DownScene;
    public Scene? LeftScene;
    public Scene? RightScene;

    public LoadedScenesStruct(Scene center)
    {
        CenterScene = center;
        UpScene = null;
        DownScene = null;
        LeftScene = null;
        RightScene = null;
    }

    /// <summary>
    /// Only the signs of x and y matter, and x is tested before y. Example: Center = A, Right = B,
    /// MoveCenter(1, 0) finds B, stores A in Left, makes B the center, then clears Right, Up and
    /// Down, leaving Left = A. If the neighbour is missing, it logs a warning and leaves every slot
    /// as it was.
    /// </summary>
    public void MoveCenter(int x, int y)
    {
        Scene? neighbor = GetNeighbor(x, y);
        if (!neighbor.HasValue)
        {
            Debug.LogWarning("Moved outside the play area! " + (CenterScene.HasValue ? CenterScene.Value.name : "null") + " " + x + ", " + y);
            return;
        }
        
        // The old center must be written into the opposite slot before CenterScene is overwritten,
        // or it would be lost.
        SetNeighbor(-x, -y, CenterScene);
        CenterScene = neighbor;
        ClearNeighborsExcept(-x, -y);
    }

    /// <summary>
    /// Clears the caller's list first so the list can be reused; filled slots are added in the
    /// order center, up, down, left, right.
    /// </summary>
    public void GetAllScenes(List<Scene> list)
    {
        list.Clear();
        if (CenterScene.HasValue)
        {
            list.Add(CenterScene.Value);
        }
        if (UpScene.HasValue)
        {
            list.Add(UpScene.Value);
        }
        if (DownScene.HasValue)
        {
            list.Add(DownScene.Value);
        }
        if (LeftScene.HasValue)
        {
            list.Add(LeftScene.Value);
        }
        if (RightScene.HasValue)
        {
            list.Add(RightScene.Value);
        }
    }

    /// <summary>
    /// A horizontal direction wins, so (1, 1) returns RightScene. (0, 0) returns null rather than
    /// the center, which makes MoveCenter(0, 0) log a warning.
    /// </summary>
    public Scene? GetNeighbor(int x, int y)
    {
        if (x > 0) return RightScene;
        if (x < 0) return LeftScene;
        if (y > 0) return UpScene;
        if (y < 0) return DownScene;

        return null;
    }

    /// <summary>
    /// Unlike GetNeighbor, (0, 0) here writes the center slot.
    /// </summary>
    public void SetNeighbor(int x, int y, Scene? scene)
    {
        if (x > 0)
        {
            RightScene = scene;
        }
        else if (x < 0)
        {
            LeftScene = scene;
        }
        else if (y > 0)
        {
            UpScene = scene;
        }
        else if (y < 0)
        {
            DownScene = scene;
        }
        else
        {
            CenterScene = scene;
        }
    }

    /// <summary>
    /// Keeps only the slot on the given side. For (-1, 0): x &lt;= 0 clears Right, Left is kept,
    /// and y &lt;= 0 and y &gt;= 0 clear Up and Down. For (0, 0), all four neighbours are cleared.
    /// </summary>
    public void ClearNeighborsExcept(int x, int y)
    {
        if (x <= 0)
        {
            RightScene = null;
        }
        if (x >= 0)
        {
            LeftScene = null;
        }
        if (y <= 0)
        {
            UpScene = null;
        }
        if (y >= 0)
        {
            DownScene = null;
        }
    }

    /// <summary>
    /// Matches by scene name only, so any loaded scene with the same name counts.
    /// </summary>
    public bool HasSceneNamed(string name)
    {
        if (CenterScene.HasValue && CenterScene.Value.name == name) return true;
        if (RightScene.HasValue && RightScene.Value.name == name) return true;
        if (LeftScene.HasValue && LeftScene.Value.name == name) return true;
        if (UpScene.HasValue && UpScene.Value.name == name) return true;
        if (DownScene.HasValue && DownScene.Value.name == name) return true;

        return false;
    }
}
