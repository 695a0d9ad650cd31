/*
 * ScriptableObject asset holding an array of rules, each pairing OldColor with NewColor.
 */
using UnityEngine;

public class ColorSwapRuleset : ScriptableObject
{
    [System.Serializable]
    public struct Rule
    {
        public Color OldColor;
        public Color NewColor;
    }

    public Rule[] Rules;
}
