using UnityEngine;

/// <summary>
/// Setters for single components of a transform's position, scale and rotation; every other
/// component keeps its value (the 2D setters keep z).
/// </summary>
public static class TransformExtensions {

	public static void SetPosition2D(this Transform self, float x, float y) {
		self.position = with(self.position, x, y);
	}

	public static void SetPosition2D(this Transform self, Vector2 position) {
		self.position = with(self.position, position.x, position.y);
	}

	public static void SetLocalPosition2D(this Transform self, float x, float y) {
		self.localPosition = with(self.localPosition, x, y);
	}

	public static void SetLocalPosition2D(this Transform self, Vector2 position) {
		self.localPosition = with(self.localPosition, position.x, position.y);
	}

	public static void SetX(this Transform self, float x) {
		self.position = with(self.position, x: x);
	}

	public static void SetY(this Transform self, float y) {
		self.position = with(self.position, y: y);
	}

	public static void SetLocalX(this Transform self, float x) {
		self.localPosition = with(self.localPosition, x: x);
	}

	public static void SetLocalY(this Transform self, float y) {
		self.localPosition = with(self.localPosition, y: y);
	}

	public static void SetLocalZ(this Transform self, float z) {
		self.localPosition = with(self.localPosition, z: z);
	}

	public static void SetScaleX(this Transform self, float x) {
		self.localScale = with(self.localScale, x: x);
	}

	public static void SetScaleY(this Transform self, float y) {
		self.localScale = with(self.localScale, y: y);
	}

	public static void SetScaleZ(this Transform self, float z) {
		self.localScale = with(self.localScale, z: z);
	}

	/// <summary>
	/// Sets x and y of the local scale to the same value.
	/// </summary>
	public static void SetScaleXY(this Transform self, float scale) {
		self.localScale = with(self.localScale, scale, scale);
	}

	public static void SetScale2D(this Transform self, float x, float y) {
		self.localScale = with(self.localScale, x, y);
	}

	public static void SetAnchoredPos(this RectTransform self, float x, float y) {
		self.anchoredPosition = new Vector2(x, y);
	}

	public static void SetAnchoredX(this RectTransform self, float x) {
		self.anchoredPosition = new Vector2(x, self.anchoredPosition.y);
	}

	public static void SetAnchoredY(this RectTransform self, float y) {
		self.anchoredPosition = new Vector2(self.anchoredPosition.x, y);
	}

	/// <summary>
	/// The SetLocalRotation setters change one local Euler angle, in degrees.
	/// </summary>
	public static void SetLocalRotationX(this Transform self, float degrees) {
		self.localEulerAngles = with(self.localEulerAngles, x: degrees);
	}

	public static void SetLocalRotationY(this Transform self, float degrees) {
		self.localEulerAngles = with(self.localEulerAngles, y: degrees);
	}

	public static void SetLocalRotationZ(this Transform self, float degrees) {
		self.localEulerAngles = with(self.localEulerAngles, z: degrees);
	}

	/// <summary>
	/// The rect's world-space bounds. cornersBuffer must hold at least 4 entries and is overwritten;
	/// passing it avoids an allocation per call.
	/// </summary>
	public static Rect GetWorldRect(this RectTransform self, Vector3[] cornersBuffer) {
		self.GetWorldCorners(cornersBuffer);
		// Corners run bottom-left, top-left, top-right, bottom-right.
		return new Rect(cornersBuffer[0], cornersBuffer[2] - cornersBuffer[0]);
	}

	private static Vector3 with(Vector3 v, float? x = null, float? y = null, float? z = null) {
		return new Vector3(x ?? v.x, y ?? v.y, z ?? v.z);
	}
}
