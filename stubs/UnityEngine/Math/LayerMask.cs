// Stand-in for Unity's UnityEngine.LayerMask (the engine is not here); only what the game calls.
// Layer names come from ProjectSettings/Layers.txt next to the program (lines "<number> <name>"), else Unity's built-in layers.
using System;
using System.IO;

namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        static string[] _names;
        static string[] Names
        {
            get
            {
                if (_names != null) return _names;
                var n = new string[32];
                n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
                string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt");
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string s = line.Trim();
                        int sp = s.IndexOf(' ');
                        if (sp > 0 && int.TryParse(s.Substring(0, sp), out int k) && k >= 0 && k < 32) n[k] = s.Substring(sp + 1).Trim();
                    }
                return _names = n;
            }
        }

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
