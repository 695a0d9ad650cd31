// Stand-in for the Line2D package's renderer (namespace Line2D), beside the package's Line2DPoint that src/Line2D keeps;
// only what the game calls. It holds the line's points, tint and texture offset; Apply would build the mesh, which
// nothing draws here.
using System.Collections.Generic;
using UnityEngine;

namespace Line2D
{
	public class Line2DRenderer : MonoBehaviour
	{
		public List<Line2DPoint> points = new List<Line2DPoint>();
		public Color colorTint = Color.white;
		/// <summary>Texture offset along the line.</summary>
		public float offsetU;

		/// <summary>New points copy the first point's width and colour.</summary>
		public int positionCount
		{
			get { return points.Count; }
			set
			{
				while (points.Count < value) points.Add(points.Count > 0 ? new Line2DPoint(points[0]) : new Line2DPoint());
				if (points.Count > value) points.RemoveRange(value, points.Count - value);
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= points.Count) positionCount = index + 1;
			points[index].pos = position;
		}

		/// <summary>From point <paramref name="startIndex"/> on, the width falls off evenly to 0 at the last point.</summary>
		public void FadeWidth(int startIndex)
		{
			float full = Full(startIndex).width;
			for (int i = startIndex; i < points.Count; i++) points[i].width = full * Fade(i, startIndex);
		}

		/// <summary>From point <paramref name="startIndex"/> on, the alpha falls off evenly to 0 at the last point.</summary>
		public void FadeAlpha(int startIndex)
		{
			byte full = Full(startIndex).color.a;
			for (int i = startIndex; i < points.Count; i++) points[i].color.a = (byte)Mathf.RoundToInt(full * Fade(i, startIndex));
		}

		public void Init() { Apply(); }
		public void Apply() { }

		Line2DPoint Full(int startIndex) { return points[Mathf.Clamp(startIndex - 1, 0, points.Count - 1)]; }
		float Fade(int i, int startIndex) { return points.Count - 1 > startIndex ? (points.Count - 1f - i) / (points.Count - 1f - startIndex) : 1f; }
	}
}
