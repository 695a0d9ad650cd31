/*
 * Moves a RectTransform's anchored position between two points as a UISimpleAnim component, easing
 * X and Y separately with the same t. StartAnim picks the easing curve and snaps to the start
 * point for the run's direction, UpdateAnim eases both coordinates, and CompleteAnim snaps to the
 * end point.
 */
using UnityEngine;

public class UISimpleTranslateAnim : MonoBehaviour, UISimpleAnim.AnimComponent
{
    public RectTransform Transform;

    public UISimpleAnim.Axis AxesAffected;

    public Easing.Flow TranslateFlow;

    public Easing.Function TranslateFunction;

    public Vector2 InitialAnchoredPos;

    public Vector2 FinalAnchoredPos;

    private Easing.EasingDelegate _easingDelegate;

    /// <summary>
    /// Holds the eased point between the two easing calls; setValue receives a copy of it.
    /// </summary>
    private Vector2 _valueRef;

    public void StartAnim(bool inverse)
    {
        this._easingDelegate = Easing.GetFunction(this.TranslateFunction, this.TranslateFlow);
        if (!inverse)
        {
            this.setValue(this.InitialAnchoredPos);
        }
        else
        {
            this.setValue(this.FinalAnchoredPos);
        }
    }

    public void UpdateAnim(float t)
    {
        this._valueRef.x = this._easingDelegate(t, this.InitialAnchoredPos.x, this.FinalAnchoredPos.x - this.InitialAnchoredPos.x, 1f);
        this._valueRef.y = this._easingDelegate(t, this.InitialAnchoredPos.y, this.FinalAnchoredPos.y - this.InitialAnchoredPos.y, 1f);
        // Both coordinates are computed before setValue, which then applies only the ones that
        // AxesAffected selects.
        this.setValue(this._valueRef);
    }

    public void CompleteAnim(bool inverse)
    {
        if (!inverse)
        {
            this.setValue(this.FinalAnchoredPos);
        }
        else
        {
            this.setValue(this.InitialAnchoredPos);
        }
    }

    private void setValue(Vector2 value)
    {
        UISimpleAnim.Axis axesAffected = this.AxesAffected;
        // BothXY sets both coordinates at once, and X or Y sets only that coordinate. Z matches no
        // branch, so the position stays unchanged.
        if (axesAffected != UISimpleAnim.Axis.BothXY)
        {
            if (axesAffected != UISimpleAnim.Axis.X)
            {
                if (axesAffected == UISimpleAnim.Axis.Y)
                {
                    this.Transform.SetAnchoredY(value.y);
                }
            }
            else
            {
                this.Transform.SetAnchoredX(value.x);
            }
        }
        else
        {
            this.Transform.anchoredPosition = value;
        }
    }
}
