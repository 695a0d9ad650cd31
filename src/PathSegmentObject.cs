/*
 * One timed stretch of a path, defined by the local positions of its child transforms in order.
 * Awake builds an easing delegate and picks one of two ways to turn elapsed time into a point.
 * GetLocalPositionAtTime clamps to the first or last child outside the duration and otherwise uses
 * that choice. StretchStartPosition moves the first child, which changes both the shape and the
 * length used by later samples.
 */
using UnityEngine;

public class PathSegmentObject : MonoBehaviour
{
    public enum PositionCalculation
    {
        Safe,
        Experimental
    }

    private delegate Vector2 GetLocalPositionAtTimeDelegate(float t, float durationMult, int childCount, float duration);

    public Easing.Flow EasingFlow;
    public Easing.Function EasingFunction;
    public PositionCalculation Calculation;
    public float Duration;
    
    public float TotalDistance
    {
        get
        {
            float total = 0f;

            // World-space length of the polyline through the children; sampling uses the local
            // version below.
            for (int i=0; i<transform.childCount-1; i++)
                total += Vector2.Distance(transform.GetChild(i).position, transform.GetChild(i + 1).position);

            return total;
        }
    }

    private Easing.EasingDelegate _easingDelegate;
    private GetLocalPositionAtTimeDelegate _getLocalPositionAtTimeCallback;

    private const float DETAIL_MULT = 100f;

    private void Awake()
    {
        // Built once, so changing EasingFunction or EasingFlow after Awake has no effect.
        _easingDelegate = Easing.GetFunction(EasingFunction, EasingFlow);

        switch (Calculation)
        {
            case PositionCalculation.Safe:
                _getLocalPositionAtTimeCallback = getLocalPositionAtTimeSafe;
                break;
            case PositionCalculation.Experimental:
                _getLocalPositionAtTimeCallback = getLocalPositionAtTimeExperimental;
                break;
        }
    }

    public Vector2 GetLocalPositionAtTime(float t, float durationMult = 1f)
    {
        int childCount = transform.childCount;
        // durationMult scales time only; the points themselves are unchanged.
        float duration = Duration * durationMult;
        
        // With no children, the segment's world position is returned, unlike the local points
        // returned otherwise.
        if (childCount == 0)
            return transform.position;

        if (t <= 0f)
            return transform.GetChild(0).localPosition;

        if (t > duration)
            return transform.GetChild(childCount - 1).localPosition;

        return _getLocalPositionAtTimeCallback(t, durationMult, childCount, duration);
    }

    private float getLocalTotalDistance(int childCount)
    {
        float total = 0f;

        for (int i=0; i<childCount-1; i++)
            total += Vector2.Distance(transform.GetChild(i).localPosition, transform.GetChild(i + 1).localPosition);

        return total;
    }

    private Vector2 getLocalPositionAtTimeSafe(float t, float durationMult, int childCount, float duration)
    {
        float total = 0f;
        // The eased distance travelled comes from passing the time, a start of 0, the full local
        // length and the duration to the easing delegate.
        float dStep = _easingDelegate(t, 0f, getLocalTotalDistance(childCount), duration);
        
        for (int i=1; i<childCount; i++)
        {
            Transform last = transform.GetChild(i - 1);
            Transform current = transform.GetChild(i);
            float delta = Vector2.Distance(last.localPosition, current.localPosition);

            // Walks the polyline until the eased distance falls inside a leg. Example: points
            // (0,0), (3,0), (3,4) give a length of 7. At distance 5 the first leg only reaches 3
            // and the second reaches 7, so the result is Lerp((3,0),(3,4),0.5) = (3,2).
            if (total + delta > dStep)
                return Vector2.Lerp(last.localPosition, current.localPosition, (dStep - total) / delta);

            total += delta;
        }

        return transform.GetChild(childCount - 1).localPosition;
    }

    private Vector2 getLocalPositionAtTimeExperimental(float t, float durationMult, int childCount, float duration)
    {
        // Both times are scaled by DETAIL_MULT, so the comparison below gives the same result as
        // one on the unscaled values.
        float currentTime = t * DETAIL_MULT;
        float endTime = Duration * DETAIL_MULT * durationMult;
        float total = 0f;

        for (int i=1; i<childCount; i++)
        {
            Transform last = transform.GetChild(i - 1);
            Transform current = transform.GetChild(i);

            // Time is split evenly between legs, not by their lengths. Example: three points and a
            // duration of 2 give each leg 1 second, so t = 1.5 fails the first leg (100 > 150 is
            // false) and picks the second (200 > 150).
            if (endTime * i / (childCount - 1) > currentTime)
            {
                Vector3 dPos = current.localPosition - last.localPosition;
                float dStep = _easingDelegate(t, 0f, getLocalTotalDistance(childCount), duration);
                // Moves from the leg's start along its direction by the eased distance minus the
                // lengths of the legs before it.
                return last.localPosition + dPos.normalized * (dStep - total);
            }

            float delta = Vector2.Distance(last.localPosition, current.localPosition);
            total += delta;
        }

        return transform.GetChild(childCount - 1).localPosition;
    }

    public void StretchStartPosition(Vector2 pos)
    {
        // Only the first child moves, so the first leg is reshaped and the other points stay put.
        if (transform.childCount > 0)
            transform.GetChild(0).SetPosition2D(pos);
    }
}
