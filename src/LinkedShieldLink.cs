/*
 * Draws an animated link between two transforms. Each fixed step places this object at PointA,
 * inset by a border toward PointB. It then lays two four-point lines and a row of sprites along
 * the remaining gap, grows the drawn length from 0 to full and scrolls both line textures. Scroll
 * speeds rise toward their maximums while the points move apart and fall toward their minimums
 * while they close. Each change is in proportion to how far the distance changed that step.
 * RestartLine resets the grow-in and the speeds, and Awake caches the texture components of both
 * lines.
 */
using Line2D;
using UnityEngine;

public class LinkedShieldLink : MonoBehaviour, IPausable {
	public Transform PointA;
	public Transform PointB;

	public float PointABorder;
	public float PointBBorder;

	public Transform[] IntersperseSprites;
	public Line2DRenderer Line;
	public Line2DRenderer Line2;

	public float LineAnimateSpeed = 3.0f;
	public float MinLineAnimateSpeed = 2.0f;
	public float MaxLineAnimateSpeed = 4.0f;
	public float LineAnimateSpeedDelta = 2.0f;
	public float LineExpandSpeed = 3.0f;

	public float LineMaxWidthMinPos = 0.2f;
	public float LineMaxWidthMaxPos = 0.8f;

	public float Line2AnimateSpeed = 5.0f;
	public float MinLine2AnimateSpeed = 3.0f;
	public float MaxLine2AnimateSpeed = 8.0f;

	/// <summary>
	/// This value runs from 0 to 1 and scales the drawn length of both lines, but not the sprite
	/// spacing.
	/// </summary>
	private float _lineLength;
	/// <summary>
	/// This starts at 0, so the first update treats the link as growing apart.
	/// </summary>
	private float _prevDist;
	private float _animateSpeed;
	private float _animateSpeed2;
	private AnimatedMeshTexture _mesh1;
	private AnimatedMeshTexture _mesh2;

	void Awake() {
		_mesh1 = Line.GetComponent<AnimatedMeshTexture>();
		_mesh2 = Line2.GetComponent<AnimatedMeshTexture>();
	}

	public void RestartLine() {
		_lineLength = 0;
		_animateSpeed = LineAnimateSpeed;
		_animateSpeed2 = Line2AnimateSpeed;
	}
	
	void FixedUpdate() {
		UpdatePositions();

		// The grow-in takes about 1 / LineExpandSpeed seconds; the default of 3 reaches full
		// length in about a third of a second.
		_lineLength = _lineLength.Approach(1, LineExpandSpeed * Time.fixedDeltaTime);

		_mesh1.Offset -= _animateSpeed * Time.fixedDeltaTime;
		// Wraps the ever-decreasing offset back to 0 so it stays bounded.
		if(_mesh1.Offset < -600000) {
			_mesh1.Offset = 0;
		}

		_mesh2.Offset -= _animateSpeed2 * Time.fixedDeltaTime;
		if(_mesh2.Offset < -600000) {
			_mesh2.Offset = 0;
		}
	}

	public void UpdatePositions() {
		Vector2 diff = PointB.transform.position - PointA.transform.position;

		Vector2 angle = diff.normalized;
		float dist = diff.magnitude;
		float halfDist = dist / 2;

		//adjust speed
		float distDelta = Mathf.Abs(dist - _prevDist);
		// For example, when the distance goes from 4 to 4.5 at a 0.02 s step with a delta of 2,
		// the speed moves 2 * 0.02 * 0.5 = 0.02 toward its maximum.
		if(dist > _prevDist) {
			_animateSpeed = _animateSpeed.Approach(MaxLineAnimateSpeed, LineAnimateSpeedDelta * Time.fixedDeltaTime * distDelta);
		}
		else {
			_animateSpeed = _animateSpeed.Approach(MinLineAnimateSpeed, LineAnimateSpeedDelta * Time.fixedDeltaTime * distDelta);
		}

		// The second line uses its own range but the same rate, so both speeds react to the same
		// distance changes.
		if(dist > _prevDist) {
			_animateSpeed2 = _animateSpeed2.Approach(MaxLine2AnimateSpeed, LineAnimateSpeedDelta * Time.fixedDeltaTime * distDelta);
		}
		else {
			_animateSpeed2 = _animateSpeed2.Approach(MinLine2AnimateSpeed, LineAnimateSpeedDelta * Time.fixedDeltaTime * distDelta);
		}

		_prevDist = dist;

		//move line begining
		float pointABorder = Mathf.Min(halfDist, PointABorder);
		float pointBBorder = Mathf.Min(halfDist, PointBBorder);
		dist = dist.Approach(0, pointABorder + pointBBorder);

		TransformExtensions.SetPosition2D(transform, (Vector2)PointA.transform.position + angle * pointABorder);

		//determine position for sprites
		float spriteSpacing = dist / (IntersperseSprites.Length - 1);

		//position line points along link
		Line.SetPosition(0, Vector2.zero);
		// Line points are measured from the inset start. With defaults of 0.2 and 0.8, a
		// full-length gap of 2 puts the middle points at 0.4 and 1.6.
		Line.SetPosition(1, angle * dist * _lineLength * LineMaxWidthMinPos);
		Line.SetPosition(2, angle * dist * _lineLength * LineMaxWidthMaxPos);
		Line.SetPosition(3, angle * dist * _lineLength);

		//jagged line
		Line2.SetPosition(0, Vector2.zero);
		Line2.SetPosition(1, angle * dist * _lineLength * LineMaxWidthMinPos);
		Line2.SetPosition(2, angle * dist * _lineLength * LineMaxWidthMaxPos);
		Line2.SetPosition(3, angle * dist * _lineLength);
		{
			Vector2 position;
			for(int i = 0; i < IntersperseSprites.Length; i++) {
				position = angle * spriteSpacing * i;
				TransformExtensions.SetLocalPosition2D(IntersperseSprites[i].transform, position);
			}
		}
	}
}
