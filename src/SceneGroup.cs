/*
 * An asset holding a list of scene names, a prefix string and a world name.
 */
using UnityEngine;

public class SceneGroup : ScriptableObject
{
    public string[] Scenes;
    public string PrefixToAppend;
    public string WorldName = "WorldNew";
}
