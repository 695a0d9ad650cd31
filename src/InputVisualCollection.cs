/*
 * Groups the input visual maps by controller type and flattens them into a two-level lookup:
 * controller type first, then the element id or key code.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Input Visual Collection", menuName = "Input/New Input Visual Collection")]
public class InputVisualCollection : ScriptableObject
{
    public InputVisualMapData[] AllInputVisualMapData;

    public Dictionary<InputVisualMapData.ControllerType, Dictionary<int, InputVisualData>> GetDictionaryCollection()
    {
        Dictionary<InputVisualMapData.ControllerType, Dictionary<int, InputVisualData>> inputVisualDic = new Dictionary<InputVisualMapData.ControllerType, Dictionary<int, InputVisualData>>(AllInputVisualMapData.Length);
        for(int i = 0; i < AllInputVisualMapData.Length; ++i)
        {
            // Add throws if two maps share the same Controller, so each controller type may appear
            // only once in AllInputVisualMapData.
            inputVisualDic.Add(AllInputVisualMapData[i].Controller, AllInputVisualMapData[i].GetDictionaryData());
        }

        return inputVisualDic;
    }
}
