using UnityEngine;
using UnityEngine.Rendering;

namespace PelreTix.Lighting
{
    [DisallowMultipleComponent]
    public class DeferredLighting : MonoBehaviour
    {
        public LightingConfig Config;

        // Requires a Custom Flatshade render path on the main camera
        // This is essentially a shader that sets all lighting to be
        // the diffuse color when rendered. This camera should render
        // all opaque objects, and then have this be run on command before
        // lighting is applied.
        //
        // This way, ALL lighting objects can be forward-rendered on top
        // of the existing scene.

        private Camera m_camera;
        private Mesh m_quad;
        private CommandBuffer m_commandBuffer;
        private Material m_pointLightMaterial;
        Light[] lights;
        private int nlights;

        public void Start()
        {
            m_camera = GetComponent<Camera>();
            m_camera.depthTextureMode = DepthTextureMode.Depth;

            // Get a quad object
            var tempObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
            var filter = tempObject.GetComponent<MeshFilter>();
            m_quad = filter.mesh;

            Object.Destroy(tempObject);

            m_commandBuffer = new CommandBuffer();
            m_commandBuffer.name = "Custom Light Rendering";

            m_camera.AddCommandBuffer(CameraEvent.BeforeLighting, m_commandBuffer);

            m_pointLightMaterial = new Material(Config.PointLightShader);
        }

        private void OnPreCull()
        {
            if (m_camera == null)
                return;

            lights = UnityEngine.Object.FindObjectsOfType<Light>();
            int nlights = lights.Length;

            // Disabled lights are removed by moving the last entry into slot i, shrinking the
            // count and checking slot i again. Order is not kept, and only the first nlights
            // entries are valid afterwards.
            for (int i = 0; i != nlights; i++)
            {
                if (!lights[i].enabled)
                {
                    lights[i] = lights[nlights - 1];
                    nlights--;
                    i--;
                }
                else
                {
                    lights[i].enabled = false;
                }
            }

            // The field is what OnPostRender reads; the local of the same name hides it until
            // here.
            this.nlights = nlights;

            Matrix4x4 mat = Matrix4x4.identity;

            CommandBuffer cb = m_commandBuffer;
            // The buffer stays attached to the camera from Start, so it is cleared every frame to
            // hold only this frame's draws.
            cb.Clear();
            // The shader draws into GBuffer3 and reads depth and diffuse color through these
            // globals.
            cb.SetRenderTarget(BuiltinRenderTextureType.GBuffer3);
            cb.SetGlobalTexture("_SceneDepth", BuiltinRenderTextureType.ResolvedDepth);
            cb.SetGlobalTexture("_DiffuseColor", BuiltinRenderTextureType.GBuffer0);

            for (int i = 0, n = nlights; i != n; i++)
            {
                if (lights[i].type == LightType.Point)
                {
                    var pos = lights[i].transform.position;
                    // The quad is scaled to the light's diameter and centred on it, e.g. range 5
                    // at (1,2,3) gives a 10 by 10 quad there.
                    var range = lights[i].range * 2.0f;
                    mat.m00 = range;
                    mat.m03 = pos.x;
                    mat.m11 = range;
                    mat.m13 = pos.y;
                    mat.m22 = range;
                    mat.m23 = pos.z;
                    // These globals are recorded in order with each DrawMesh, so every draw gets
                    // its own light's values.
                    cb.SetGlobalFloat("_LightRange", lights[i].range);
                    cb.SetGlobalVector("_LightPosition", pos);
                    cb.SetGlobalColor("_LightColor", lights[i].color);
                    cb.DrawMesh(m_quad, mat, m_pointLightMaterial);
                }
            }
        }

        private void OnPostRender()
        {
            for (int i = 0; i != nlights; i++)
            {
                lights[i].enabled = true;
            }
        }
    }
}
