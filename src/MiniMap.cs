/*
 * Switches the HUD minimap between a small and a big view when the size toggle input fires. Each
 * toggle swaps which minimap object is active, points the minimap camera at the matching render
 * texture and sets its orthographic size. It then notifies MinimapToggledCallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniMap : MonoBehaviour, IPausable
{
    public Camera MinimapCamera;
    public RenderTexture DefaultTexture;
    public RenderTexture BigTexture;
    public GameObject DefaultMinimap;
    public GameObject BigMinimap;
    public ControlsImage ToggleInputImage;

    public float DefaultMinimapZoom = 0.975f;
    public float BigMinimapZoom = 2f;

    public delegate void MinimapToggledDelegate();
    public MinimapToggledDelegate MinimapToggledCallback;

    private bool _minimapBig = false;

    public bool BigMinimapMode
    {
        get
        {
            return _minimapBig;
        }
    }

    private void FixedUpdate()
    {
        // While MinimapCamera is unassigned nothing toggles, so the state and the shown objects
        // stay as they are.
        if (InputHelper.MinimapSizeToggle && MinimapCamera != null)
        {
            if (_minimapBig)
            {
                _minimapBig = false;
                DefaultMinimap.SetActive(true);
                BigMinimap.SetActive(false);
                MinimapCamera.targetTexture = DefaultTexture;
                MinimapCamera.orthographicSize = DefaultMinimapZoom;
            }
            else
            {
                _minimapBig = true;
                // The toggle prompt is reconfigured only when switching to the big view.
                if(ToggleInputImage != null)
                {
                    ToggleInputImage.Configure();
                }
                DefaultMinimap.SetActive(false);
                BigMinimap.SetActive(true);
                MinimapCamera.targetTexture = BigTexture;
                MinimapCamera.orthographicSize = BigMinimapZoom;
            }

            if(MinimapToggledCallback != null)
            {
                MinimapToggledCallback();
            }
        }
    }
}
