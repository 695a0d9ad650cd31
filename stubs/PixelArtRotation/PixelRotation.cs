// Stand-in for the PixelArtRotation package (namespace PixelArtRotation); only what the game calls: the component that
// draws its sprite rotated pixel-perfectly by Angle degrees (the angle is kept; drawing is not here).
using UnityEngine;

namespace PixelArtRotation
{
	public class PixelRotation : MonoBehaviour
	{
		public float Angle;
	}
}
