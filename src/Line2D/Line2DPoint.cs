using UnityEngine;

/*
 * This class contains a point's position, width, and color.
 * 
 * ATTENTION:
 * Do NOT change variable names!
 * This throws Unity into hissy fit mode.
 */
namespace Line2D
{
	[System.Serializable]
	public class Line2DPoint {
		
		//Point position
		public Vector3 pos;
		
		//Direction
		public Vector3 dir {
			set;
			get;
		}
		
		//Tangent
		public Vector3 tangent {
			set;
			get;
		}
		
		//Point width
		public float width = 1.0f;
		
		//Point color
		public Color32 color = Color.white;

        public Line2DPoint() {
			this.pos = Vector3.zero;
			this.width = 1.0f;
			this.color = Color.white;
		}

		/// <summary>
		/// The Color argument becomes a Color32, so each channel is stored as a byte from 0 to 255.
		/// </summary>
		public Line2DPoint(Vector3 _pos, float _width, Color _color) {
			this.pos = _pos;
			this.width = _width;
			this.color = _color;
		}

        /// <summary>
        /// Copies only pos, width and color, the same fields that CopyValues copies.
        /// </summary>
        public Line2DPoint(Line2DPoint point)
        {
            this.pos = point.pos;
            this.width = point.width;
            this.color = point.color;
        }

        public void CopyValues(Line2DPoint point)
        {
            this.pos = point.pos;
            this.width = point.width;
            this.color = point.color;
        }
    }
}
