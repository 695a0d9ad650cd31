/*
 * Asset, created from the Create menu, that holds the two point light shaders.
 */
using UnityEngine;

namespace PelreTix.Lighting
{
    [CreateAssetMenu(fileName = "LightingConfig", menuName = "Lighting Configuration")]
    public class LightingConfig : ScriptableObject
    {
        public Shader PointLightShader;
        public Shader PointLightVolumetricShader;
    }
}
