/*
 * Scales a RectTransform between InitialScale and FinalScale as a UISimpleAnim component, on one
 * axis or on X and Y together. StartAnim picks the easing curve and snaps to the start scale for
 * the run's direction. UpdateAnim eases across the whole range, and CompleteAnim snaps to the end
 * scale.
 */
using UnityEngine;

public class UISimpleScaleAnim : MonoBehaviour, UISimpleAnim.AnimComponent
{
    public RectTransform Transform;

    public UISimpleAnim.Axis AxesAffected;

    public Easing.Flow ScaleFlow;

    public Easing.Function ScaleFunction;

    /// <summary>
    /// InitialScale defaults to 0, so unless it is changed in the inspector, a forward run grows
    /// the target from nothing to FinalScale, which defaults to 1.
    /// </summary>
    public float InitialScale;

    public float FinalScale = 1f;

    private Easing.EasingDelegate _easingDelegate;

    public void StartAnim(bool inverse)
    {
        this._easingDelegate = Easing.GetFunction(this.ScaleFunction, this.ScaleFlow);
        if (!inverse)
        {
            this.setValue(this.InitialScale);
        }
        else
        {
            this.setValue(this.FinalScale);
        }
    }

    public void UpdateAnim(float t)
    {
        // An inverse run arrives here with t falling from 1 to 0, so the target shrinks back along
        // the same curve.
        this.setValue(this._easingDelegate(t, this.InitialScale, this.FinalScale - this.InitialScale, 1f));
    }

    public void CompleteAnim(bool inverse)
    {
        if (!inverse)
        {
            this.setValue(this.FinalScale);
        }
        else
        {
            this.setValue(this.InitialScale);
        }
    }

    private void setValue(float value)
    {
        UISimpleAnim.Axis axesAffected = this.AxesAffected;
        if (axesAffected != UISimpleAnim.Axis.BothXY)
        {
            if (axesAffected != UISimpleAnim.Axis.X)
            {
                if (axesAffected != UISimpleAnim.Axis.Y)
                {
                    if (axesAffected == UISimpleAnim.Axis.Z)
                    {
                        this.Transform.SetScaleZ(value);
                    }
                }
                else
                {
                    this.Transform.SetScaleY(value);
                }
            }
            else
            {
                this.Transform.SetScaleX(value);
            }
        }
        else
        {
            // BothXY sets X and Y in one call; Z is touched only when it is chosen alone.
            this.Transform.SetScaleXY(value);
        }
    }
}
