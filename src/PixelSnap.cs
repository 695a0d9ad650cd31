/*
 * Before each camera renders this sprite, it moves the sprite so that it lands on the pixel grid,
 * then moves it back once rendering is done. OnWillRenderObject runs first. It stores the true
 * position in actualPosition and raises shouldRestorePosition before it moves the transform.
 * OnRenderObject then puts the stored position back and clears the flag. Snapping happens only
 * when the rendering camera has a PixelPerfectCamera with retroSnap enabled. The sprite is read
 * once in Start, so a sprite assigned to the renderer later is not used.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class PixelSnap : MonoBehaviour
{
    private Sprite sprite;
    private Vector3 actualPosition;
    private bool shouldRestorePosition;
    
    private void Start ()
    {
        var spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            sprite = spriteRenderer.sprite;
        }
        else
        {
            sprite = null;
        }
    }
    
    private void OnWillRenderObject()
    {
        // Camera.current is the camera rendering right now, so each camera snaps the sprite on its
        // own terms.
        var cam = Camera.current;
        
        if (!cam)
        {
            return;
        }
        
        PixelPerfectCamera ppCam = cam.GetComponent<PixelPerfectCamera>();
        bool snap = ppCam != null && ppCam.retroSnap;
        
        if (!snap)
        {
            return;
        }
        
        this.shouldRestorePosition = true;
        this.actualPosition = transform.position;
        // Screen pixels per world unit of an orthographic camera. For example, a camera 360 pixels
        // tall with size 5 gives 36.
        float pixelsPerWorldUnit = (cam.pixelHeight / (2 * cam.orthographicSize));
        float subPixel = 1f / pixelsPerWorldUnit;
        Vector2 camPos = cam.transform.position.xy();
        Vector2 pos = actualPosition.xy();
        
        Vector2 offset = pos - camPos;
        Vector2 pixelOffset = new Vector2(0, 0);
        // A camera with an odd width or height puts the centre halfway across a pixel. Shifting by
        // half a pixel keeps the rounding aligned to the actual pixel edges.
        pixelOffset.x = cam.pixelWidth % 2 == 0 ? 0f : 0.5f;
        pixelOffset.y = cam.pixelHeight % 2 == 0 ? 0f : 0.5f;
        
        Vector2 attach = new Vector2(0f, 0f);
        Vector2 spritePivotFraction = new Vector2(0f, 0f);
        
        if (sprite != null)
        {
            // This keeps only the fractional part of the pivot in sprite pixels. A pivot at (8.5,
            // 0) gives (0.5, 0), so a sprite with a half-pixel pivot still lines up its edges.
            Vector2 spritePivot = sprite.pivot - new Vector2(Mathf.Floor(sprite.pivot.x), Mathf.Floor(sprite.pivot.y));
            if (snap)
            {
                spritePivotFraction = spritePivot;
            }
            else
            {
                float scaleFactor = pixelsPerWorldUnit / sprite.pixelsPerUnit;
                spritePivot = spritePivot * scaleFactor;
                spritePivotFraction = spritePivot - new Vector2(Mathf.Floor(spritePivot.x), Mathf.Floor(spritePivot.y));
                attach = spritePivot - spritePivotFraction;
            }
        }

        if (snap)
        {
            float unitsPerPixel = ppCam.assetsPixelsPerUnit;
            float subUnitsPerPixel = 1f / unitsPerPixel;
            float zoomScaleFactor = pixelsPerWorldUnit / unitsPerPixel;
            
            // This converts the half-screen-pixel shift into asset pixels. With 36 screen pixels
            // per unit and 16 asset pixels per unit, 0.5 becomes 0.5 / 2.25.
            pixelOffset.x /= zoomScaleFactor;
            pixelOffset.y /= zoomScaleFactor;
            
            // The offset from the camera is rounded to whole asset pixels. With 16 asset pixels
            // per unit, no pixel shift and no pivot fraction, x = 1.03 becomes 16.48, which rounds
            // to 16 and yields 1.0.
            offset.x = (Mathf.Round(offset.x / subUnitsPerPixel - pixelOffset.x - spritePivotFraction.x) + pixelOffset.x + spritePivotFraction.x) * subUnitsPerPixel;
            offset.y = (Mathf.Round(offset.y / subUnitsPerPixel - pixelOffset.y - spritePivotFraction.y) + pixelOffset.y + spritePivotFraction.y) * subUnitsPerPixel;
        }
        else
        {
            offset.x = (Mathf.Round(offset.x / subPixel - pixelOffset.x - spritePivotFraction.x) + pixelOffset.x + spritePivotFraction.x + attach.x) * subPixel;
            offset.y = (Mathf.Round(offset.y / subPixel - pixelOffset.y - spritePivotFraction.y) + pixelOffset.y + spritePivotFraction.y + attach.y) * subPixel;
        }
        
        Vector2 final = offset + camPos;
        // Only x and y are snapped. Z keeps its stored value so that depth sorting does not
        // change.
        transform.position = new Vector3(final.x, final.y, actualPosition.z);
    }
    
    private void OnRenderObject()
    {
        if (this.shouldRestorePosition)
        {
            this.shouldRestorePosition = false;
            transform.position = this.actualPosition;
        }
    }
}
