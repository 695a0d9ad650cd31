/*
 * On focus, bounces a UI element up by BounceOffset and back down over BounceDuration, easing both
 * halves with the chosen function. Update drives three stages: Up for the first half of the
 * duration, Down for the second half, and None at rest. The resting Y is read in Start and read
 * again only when a bounce starts from rest. A focus that arrives mid-bounce therefore restarts
 * from the original height, not from a point in the air.
 */
using UnityEngine;

public class BounceSelectionIndicator : MonoBehaviour
{
    private enum AnimStage
    {
        None,
        Up,
        Down
    }

    public float BounceOffset = 20f;

    public float BounceDuration = 0.5f;

    public Easing.Flow EasingUpFlow;

    public Easing.Flow EasingDownFlow;

    public Easing.Function EasingFunction;

    private RectTransform _rectTransform;

    private Easing.EasingDelegate _easeUpDelegate;

    private AnimStage _animStage;

    private float _t;

    private float _halfD;

    private float _initialY;

    private bool _updatedOnce;

    private void Awake()
    {
        _rectTransform = base.transform as RectTransform;
        _easeUpDelegate = Easing.GetFunction(EasingFunction, EasingUpFlow);
        // Computed once, so changes to BounceDuration after Awake do not move the midpoint.
        _halfD = BounceDuration / 2f;
    }

    private void Start()
    {
        _initialY = _rectTransform.anchoredPosition.y;
    }

    /// <summary>
    /// Ignored until Update has run once, so focus events sent before the first frame do not start
    /// a bounce.
    /// </summary>
    private void OnFocused()
    {
        if (_updatedOnce)
        {
            if (_animStage == AnimStage.None)
            {
                _initialY = _rectTransform.anchoredPosition.y;
            }
            _animStage = AnimStage.Up;
            _t = 0f;
        }
    }

    private void Update()
    {
        _updatedOnce = true;
        switch (_animStage)
        {
            case AnimStage.Up:
                _t += Time.deltaTime;
                if (_t > _halfD)
                {
                    _animStage = AnimStage.Down;
                    updateDown();
                }
                else
                {
                    updateUp();
                }
                break;
            case AnimStage.Down:
                _t += Time.deltaTime;
                if (_t > BounceDuration)
                {
                    // Once _t passes the full duration, the element snaps exactly back to the rest
                    // height, clearing any leftover offset from the last frame step.
                    _animStage = AnimStage.None;
                    returnCenter();
                }
                else
                {
                    updateDown();
                }
                break;
        }
    }

    private void updateUp()
    {
        _rectTransform.SetAnchoredY(_initialY + _easeUpDelegate(_t, 0f, BounceOffset, _halfD));
    }

    private void updateDown()
    {
        // The second half eases from BounceOffset by -BounceOffset, which ends back at zero, with
        // time shifted by half the duration. For example, with a 0.5 duration and _t of 0.3, the
        // curve is at 0.05 of 0.25.
        _rectTransform.SetAnchoredY(_initialY + _easeUpDelegate(_t - _halfD, BounceOffset, 0f - BounceOffset, _halfD));
    }

    private void returnCenter()
    {
        _rectTransform.SetAnchoredY(_initialY);
    }
}
