/*
 * Treats its direct children that carry PathSegmentObject as consecutive timed segments and
 * answers where the path is at a given time. GetPositionAtTime finds the segment whose running
 * total of durations passes t and asks it for a local point. It then applies the direction, this
 * object's lossy scale and the segment's world position. Total duration and distance are summed
 * from the segments on each read.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathObject : MonoBehaviour
{   
    public float TotalDuration
    {
        get
        {
            float duration = 0f;

            for (int i=0; i<_segments.Count; i++)
            {
                duration += _segments[i].Duration;
            }

            return duration;
        }
    }

    public float TotalDistance
    {
        get
        {
            float distance = 0f;

            for (int i=0; i<_segments.Count; i++)
            {
                distance += _segments[i].TotalDistance;
            }

            return distance;
        }
    }

    private List<PathSegmentObject> _segments;

    private void Awake()
    {
        // Children without a PathSegmentObject are skipped; segment order follows the hierarchy.
        _segments = new List<PathSegmentObject>(transform.childCount);

        for (int i=0; i<transform.childCount; i++)
        {
            PathSegmentObject segment = transform.GetChild(i).GetComponent<PathSegmentObject>();

            if (segment != null)
                _segments.Add(segment);
        }
    }

    public Vector2 GetPositionAtTime(float t, float durationMult = 1f, int dir = 1)
    {
        // With no segments, the object's own position is returned for any time.
        if (_segments.Count == 0) return transform.position;

        float durationSoFar = 0f;
        float totalDurationSoFar = 0f;

        for (int i=0; i<_segments.Count; i++)
        {
            // Example: with segment durations 1 and 2 and t = 1.5, the first is passed (1 > 1.5 is
            // false) and the second is chosen (3 > 1.5), sampled at 0.5.
            totalDurationSoFar += _segments[i].Duration * durationMult;

            if (totalDurationSoFar > t)
            {
                return getWorldPosAtTime(_segments[i], t - durationSoFar, durationMult, dir);
            }

            durationSoFar = totalDurationSoFar;
        }

        // When t is at or past the end, the last segment is sampled with the accumulated total,
        // which is at least its own scaled duration.
        return getWorldPosAtTime(_segments[_segments.Count - 1], totalDurationSoFar, durationMult, dir);
    }

    public void StretchStartPosition(Vector2 pos)
    {
        if (_segments.Count > 0)
            _segments[0].StretchStartPosition(pos);
    }

    private Vector2 getWorldPosAtTime(PathSegmentObject segment, float t, float durationMult, int dir)
    {
        Vector2 localPos = segment.GetLocalPositionAtTime(t, durationMult);
        // dir mirrors x, then the lossy scale stretches the local point before it is offset from
        // the segment's world position.
        localPos.x *= dir;
        localPos.x *= transform.lossyScale.x;
        localPos.y *= transform.lossyScale.y;

        return localPos + (Vector2)segment.transform.position;
        //Segment handles position, child objects should be relative
        //to that segment's point 0 now rather than the object transform.
    }
}
