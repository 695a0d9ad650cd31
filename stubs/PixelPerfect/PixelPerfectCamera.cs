// Stand-in for the 2D Pixel Perfect package's camera component; only what the game calls: its settings.
using UnityEngine;

public class PixelPerfectCamera : MonoBehaviour
{
	public int assetsPixelsPerUnit = 100;
	public bool retroSnap;
}
