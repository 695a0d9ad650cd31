/*
 * Caches one material per shader name, so repeated lookups reuse a single material. Dispose passes
 * every cached material to GraphicsUtils.Destroy and empties the cache, and after that Get builds
 * fresh materials.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory: System.IDisposable
    {
        private Dictionary<string, Material> m_Materials;

        public MaterialFactory ()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get (string shaderName)
        {
            Material material;

            // If Shader.Find cannot find the name, an ArgumentException is thrown and nothing is
            // cached, so the next call tries again.
            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);
                if (shader == null)
                    throw new System.ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // The name keeps only the text after the last slash: "Hidden/Post FX/Bloom" gives
                // "PostFX - Bloom". With no slash, LastIndexOf returns -1, so the whole name is
                // kept.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            var enumerator = m_Materials.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var material = enumerator.Current;
                GraphicsUtils.Destroy(material.Value);
            }

            m_Materials.Clear();
        }
    }
}
