/*
 * Fades the alpha of a UI Graphic or a CanvasGroup as a UISimpleAnim component, easing between
 * InitialAlpha and FinalAlpha. StartAnim picks the easing curve and the setter for the chosen
 * target, then snaps to the starting alpha for the run's direction. UpdateAnim applies the eased
 * value, and CompleteAnim snaps to the end alpha.
 */
using System;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class UISimpleFadeAlphaAnim : MonoBehaviour, UISimpleAnim.AnimComponent
{
    public enum UIObjectType
    {
        UIGraphic,
        UICanvasGroup
    }

    public UISimpleFadeAlphaAnim.UIObjectType Type;

    /// <summary>
    /// The ShowIf attributes name IsGraphic and IsCanvasGroup, so the inspector shows only the
    /// field that matches Type.
    /// </summary>
    [ShowIfAttribute("IsGraphic")]
    public Graphic GraphicToFade;

    [ShowIfAttribute("IsCanvasGroup")]
    public CanvasGroup CanvasGroupToFade;

    public float FinalAlpha = 1f;

    public Easing.Flow FadeFlow;

    public Easing.Function FadeFunction;

    public float InitialAlpha;

    private UISimpleFadeAlphaAnim.UpdateAlphaDelegate _updateAlpha;

    private Easing.EasingDelegate _easingDelegate;

    public bool IsGraphic()
    {
        return this.Type == UISimpleFadeAlphaAnim.UIObjectType.UIGraphic;
    }

    public bool IsCanvasGroup()
    {
        return this.Type == UISimpleFadeAlphaAnim.UIObjectType.UICanvasGroup;
    }

    public void StartAnim(bool inverse)
    {
        this._easingDelegate = Easing.GetFunction(this.FadeFunction, this.FadeFlow);
        switch (this.Type)
        {
            case UISimpleFadeAlphaAnim.UIObjectType.UICanvasGroup:
                this._updateAlpha = new UISimpleFadeAlphaAnim.UpdateAlphaDelegate(this.updateCanvasGroupAlpha);
                break;
            // Any value other than UICanvasGroup falls back to the Graphic setter.
            default:
                this._updateAlpha = new UISimpleFadeAlphaAnim.UpdateAlphaDelegate(this.updateGraphicAlpha);
                break;
        }
        if (!inverse)
        {
            this._updateAlpha(this.InitialAlpha);
        }
        else
        {
            this._updateAlpha(this.FinalAlpha);
        }
    }

    public void UpdateAnim(float t)
    {
        // Always eases from InitialAlpha toward FinalAlpha; an inverse run goes the other way
        // because UISimpleAnim passes a falling t. The duration argument is 1 because t is already
        // a fraction.
        this._updateAlpha(this._easingDelegate(t, this.InitialAlpha, this.FinalAlpha - this.InitialAlpha, 1f));
    }

    public void CompleteAnim(bool inverse)
    {
        if (!inverse)
        {
            this._updateAlpha(this.FinalAlpha);
        }
        else
        {
            this._updateAlpha(this.InitialAlpha);
        }
    }

    private void updateGraphicAlpha(float a)
    {
        Color color = this.GraphicToFade.color;
        // Color is a struct, so the copy is edited and written back to change only the alpha.
        color.a = a;
        this.GraphicToFade.color = color;
    }

    private void updateCanvasGroupAlpha(float a)
    {
        this.CanvasGroupToFade.alpha = a;
    }

    private delegate void UpdateAlphaDelegate(float a);
}
