/*
 * Swaps an Image to SwapColor for the length of a UISimpleAnim run. On completion it switches to
 * FinalColor, or to InitialColor after an inverse run. There is no blending, so UpdateAnim does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISimpleSwapColorAnim : MonoBehaviour, UISimpleAnim.AnimComponent
{
    public Image ImageToAnimate;

    public Color InitialColor = Color.white;

    public Color SwapColor = Color.black;

    public Color FinalColor = Color.white;

    public bool MaintainImageAlpha = true;

    public void StartAnim(bool inverse)
    {
        this.setColor(this.SwapColor);
    }

    public void UpdateAnim(float t)
    {
    }

    public void CompleteAnim(bool inverse)
    {
        if (inverse)
        {
            this.setColor(this.InitialColor);
        }
        else
        {
            this.setColor(this.FinalColor);
        }
    }

    private void setColor(Color c)
    {
        if (this.MaintainImageAlpha)
        {
            // c is a by-value copy, so setting its alpha to the image's current alpha leaves the
            // colour fields unchanged.
            c.a = this.ImageToAnimate.color.a;
            this.ImageToAnimate.color = c;
        }
        else
        {
            this.ImageToAnimate.color = c;
        }
    }
}
