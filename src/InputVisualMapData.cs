/*
 * Holds the input visuals for one controller type and builds an int-keyed lookup of them, with a
 * fallback visual stored under UNKNOWN_ID.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "Input Visual Map Data", menuName = "Input/New Input Visual Map Data")]
public class InputVisualMapData : ScriptableObject
{
    public const int UNKNOWN_ID = -1;

    public enum ControllerType
    {
        Keyboard,
        Xbox,
        Playstation,
        Switch,
    }

    public ControllerType Controller;

    public InputVisualData[] InputVisuals;

    [Header("Unknown Visual")]

    public InputVisualData UnknownVisual;

    public Dictionary<int, InputVisualData> GetDictionaryData()
    {
        Dictionary<int, InputVisualData> map = new Dictionary<int, InputVisualData>(InputVisuals.Length);

        // Keyboard maps are keyed on the KeyCode's integer value and all other controllers on
        // InputTemplateElementId, so each visual must carry the id field that its map type reads.
        if(Controller != ControllerType.Keyboard)
        {
            for(int i = 0; i < InputVisuals.Length; ++i)
            {
                map.Add(InputVisuals[i].InputTemplateElementId, InputVisuals[i]);
            }
        }
        else
        {
            for (int i = 0; i < InputVisuals.Length; ++i)
            {
                map.Add((int)InputVisuals[i].KeyboardCode, InputVisuals[i]);
            }
        }

        // Added last: Add throws if an input visual already uses -1 as its id, and it also throws
        // if any id appears twice.
        map.Add(UNKNOWN_ID, UnknownVisual);

        return map;
    }
}
