/*
 * Each physics step, moves a UI element's anchored position toward TargetPos with
 * VectorExtensions.Approach, using Speed times the fixed time step.
 */
using UnityEngine;

public class AnchoredPositionLerper : MonoBehaviour
{
    public Vector2 TargetPos;

    public float Speed;

    public bool LerpX = true;
    public bool LerpY = true;

    private RectTransform _rectTransform;

    void Awake()
    {
        _rectTransform = transform as RectTransform;   
    }

    private void FixedUpdate()
    {
        // An axis that is turned off uses its current value as its target, so it stays where it
        // is.
        Vector2 targetPos = new Vector2(LerpX ? TargetPos.x : _rectTransform.anchoredPosition.x,
            LerpY ? TargetPos.y : _rectTransform.anchoredPosition.y);
        
        _rectTransform.anchoredPosition = VectorExtensions.Approach(_rectTransform.anchoredPosition, Speed * Time.fixedDeltaTime, targetPos);
    }

}
