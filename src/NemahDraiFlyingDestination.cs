/*
 * Builds a 2D point from two looping paths, taking x from XPath and y from YPath. Each coordinate
 * wraps by its own path's duration, so the two can cycle at different rates; for example, t = 7
 * with a duration of 5 samples the path at 2.
 */
using UnityEngine;

public class NemahDraiFlyingDestination : MonoBehaviour, IPausable 
{
	public NemahDraiFlyingDestination[] NeighborDestinations;
	public PathObject XPath;
	public PathObject YPath;

	private float _totalDurationX;
	private float _totalDurationY;

	private void Start()
	{
		_totalDurationX = XPath.TotalDuration;
		_totalDurationY = YPath.TotalDuration;
	}

	public Vector2 GetPositionAtTime(float t)
	{
		float tX = t % _totalDurationX;
		Vector3 xPos = XPath.GetPositionAtTime(tX, 1f, 1);
		
		float tY = t % _totalDurationY;
		Vector3 yPos = YPath.GetPositionAtTime(tY, 1f, 1);
		
		return new Vector2(xPos.x, yPos.y);
	}
}
