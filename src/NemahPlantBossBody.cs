/*
 * Places and tints one segment of an extending plant body. SetDistance keeps the segment along
 * baseDir from basePos while d is within prepDist, which is the in-hole stretch. Past prepDist,
 * the segment follows playerDir from the hole center, and the sorting layer changes with the
 * stretch. SetDying captures the current color, and UpdateDeath then blends it toward red with a
 * late fade, or toward grey for the head.
 */
using UnityEngine;

public class NemahPlantBossBody : MonoBehaviour 
{
	public string InHoleSortingLayer;
	public int InHoleSortingOrder;
	public string OutOfHoleSortingLayer;
	public int OutOfHoleSortingOrder;

	public bool IsHead;
	
	private SpriteRenderer _renderer;
	private Color _deathStartColor;
	
	private const float OUT_HOLE_BUFFER = .2f;
	
	public void SetDistance(float d, float prepDist, Vector2 basePos, Vector2 holeCenter, Vector2 baseDir, Vector2 playerDir, Vector3 baseEuler, Vector3 playerEuler, Color start, Color end, float maxColorDist)
	{
		// For example, d = 3, prepDist = 1 and maxColorDist = 3 give 3 / 4, so the color is 75
		// percent of the way to end.
		setColor(Color.Lerp(start, end, Mathf.Clamp(d/(maxColorDist + prepDist), 0f, 1f)));
		
		if(d <= prepDist)
		{
			transform.SetPosition2D(basePos + baseDir*d);
			transform.eulerAngles = baseEuler;
			setInHole();
			
			// The segment switches to the out-of-hole layer within 0.2 of leaving; for example,
			// prepDist = 1 and d = 0.9 give 0.1, which is below 0.2.
			if(prepDist - d < OUT_HOLE_BUFFER)
			{
				setOutOfHole();
			}
			else
			{
				setInHole();
			}
		}
		else
		{
			// Distance is measured from the hole center after this subtraction.
			d -= prepDist;
			transform.SetPosition2D(holeCenter + playerDir*d);
			transform.eulerAngles = playerEuler;
			
			setOutOfHole();
		}
	}
	
	public void SetDying()
	{
		// The renderer is cached lazily by setColor, so SetDistance must have run before this
		// call.
		_deathStartColor = _renderer.color;
	}
	
	public void UpdateDeath(float t)
	{
		Color c = _deathStartColor;
		if(!IsHead)
		{
			// The third argument is t times the gap to the target, so each channel's step grows
			// with t.
			c.r = MathExtensions.Approach(c.r, 1f, t *(1f -c.r));
			c.g = MathExtensions.Approach(c.g, 0f, t * c.g);
			c.b = MathExtensions.Approach(c.b, 0f, t * c.b);
			
			if(t > 0.5f)
			{
				// Alpha only starts fading after the halfway point; for example, t = 0.75 gives a
				// step of 0.5 * a.
				c.a = MathExtensions.Approach(c.a, 0f, (t - 0.5f)*2 * c.a);
			}
		}
		else
		{
			c.r = MathExtensions.Approach(c.r, 0.4f, t * c.r);
			c.g = MathExtensions.Approach(c.g, 0.4f, t * c.g);
			c.b = MathExtensions.Approach(c.b, 0.4f, t * c.b);
		}
		
		setColor(c);
	}
	
	private void setColor(Color c)
	{
		if(_renderer == null)
		{
			_renderer = GetComponent<SpriteRenderer>();
		}
		
		_renderer.color = c;
	}
	
	private void setInHole()
	{
		if(_renderer == null)
		{
			_renderer = GetComponent<SpriteRenderer>();
		}
		
		_renderer.sortingLayerName = InHoleSortingLayer;
		_renderer.sortingOrder = InHoleSortingOrder;
	}
	
	private void setOutOfHole()
	{
		if(_renderer == null)
		{
			_renderer = GetComponent<SpriteRenderer>();
		}
		
		_renderer.sortingLayerName = OutOfHoleSortingLayer;
		_renderer.sortingOrder = OutOfHoleSortingOrder;
	}
}
