/*
 * Rotates a RectTransform between InitialRot and FinalRot as a UISimpleAnim component, on one
 * local axis or on X and Y together. StartAnim picks the easing curve and snaps to the start angle
 * for the run's direction. UpdateAnim eases across the whole range, and CompleteAnim snaps to the
 * end angle.
 */
using UnityEngine;

public class UISimpleRotationAnim : MonoBehaviour, UISimpleAnim.AnimComponent
{
    public RectTransform Transform;

    public UISimpleAnim.Axis AxesAffected;

    public Easing.Flow RotFlow;

    public Easing.Function RotFunction;

    public float InitialRot;

    public float FinalRot = 180f;

    private Easing.EasingDelegate _easingDelegate;

    public void StartAnim(bool inverse)
    {
        this._easingDelegate = Easing.GetFunction(this.RotFunction, this.RotFlow);
        if (!inverse)
        {
            this.setValue(this.InitialRot);
        }
        else
        {
            this.setValue(this.FinalRot);
        }
    }

    public void UpdateAnim(float t)
    {
        // An inverse run arrives here with t falling from 1 to 0, so the same range plays
        // backwards.
        this.setValue(this._easingDelegate(t, this.InitialRot, this.FinalRot - this.InitialRot, 1f));
    }

    public void CompleteAnim(bool inverse)
    {
        if (!inverse)
        {
            this.setValue(this.FinalRot);
        }
        else
        {
            this.setValue(this.InitialRot);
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
                        this.Transform.SetLocalRotationZ(value);
                    }
                }
                else
                {
                    this.Transform.SetLocalRotationY(value);
                }
            }
            else
            {
                this.Transform.SetLocalRotationX(value);
            }
        }
        else
        {
            // BothXY writes the same angle to X and Y; Z is changed only when it is chosen on its
            // own.
            this.Transform.SetLocalRotationX(value);
            this.Transform.SetLocalRotationY(value);
        }
    }
}
