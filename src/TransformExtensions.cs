using UnityEngine;

/// <summary>
/// Setters for single components of a transform's position, scale and rotation. The 2D setters
/// keep z.
/// </summary>
public static class TransformExtensions {

	public static void SetPosition2D(this Transform self, float x, float y) {
		self.position = new Vector3(x, y, self.position.z);
	}

	public static void SetPosition2D(this Transform self, Vector2 position) {
		self.SetPosition2D(position.x, position.y);
	}

	public static void SetLocalPosition2D(this Transform self, float x, float y) {
		self.localPosition = new Vector3(x, y, self.localPosition.z);
	}

	public static void SetLocalPosition2D(this Transform self, Vector2 position) {
		self.SetLocalPosition2D(position.x, position.y);
	}

	public static void SetX(this Transform self, float x) {
		Vector3 v = self.position;
		v.x = x;
		self.position = v;
	}

	public static void SetY(this Transform self, float y) {
		Vector3 v = self.position;
		v.y = y;
		self.position = v;
	}

	public static void SetLocalX(this Transform self, float x) {
		Vector3 v = self.localPosition;
		v.x = x;
		self.localPosition = v;
	}

	public static void SetLocalY(this Transform self, float y) {
		Vector3 v = self.localPosition;
		v.y = y;
		self.localPosition = v;
	}

	public static void SetLocalZ(this Transform self, float z) {
		Vector3 v = self.localPosition;
		v.z = z;
		self.localPosition = v;
	}

	public static void SetScaleX(this Transform self, float x) {
		Vector3 v = self.localScale;
		v.x = x;
		self.localScale = v;
	}

	public static void SetScaleY(this Transform self, float y) {
		Vector3 v = self.localScale;
		v.y = y;
		self.localScale = v;
	}

	public static void SetScaleZ(this Transform self, float z) {
		Vector3 v = self.localScale;
		v.z = z;
		self.localScale = v;
	}

	/// <summary>
	/// Sets x and y of the local scale to the same value.
	/// </summary>
	public static void SetScaleXY(this Transform self, float scale) {
		self.SetScale2D(scale, scale);
	}

	public static void SetScale2D(this Transform self, float x, float y) {
		self.localScale = new Vector3(x, y, self.localScale.z);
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
		Vector3 v = self.localEulerAngles;
		v.x = degrees;
		self.localEulerAngles = v;
	}

	public static void SetLocalRotationY(this Transform self, float degrees) {
		Vector3 v = self.localEulerAngles;
		v.y = degrees;
		self.localEulerAngles = v;
	}

	public static void SetLocalRotationZ(this Transform self, float degrees) {
		Vector3 v = self.localEulerAngles;
		v.z = degrees;
		self.localEulerAngles = v;
	}

	/// <summary>
	/// The rect's world-space bounds. cornersBuffer must hold at least 4 entries and is overwritten;
	/// passing it avoids an allocation per call.
	/// </summary>
	public static Rect GetWorldRect(this RectTransform self, Vector3[] cornersBuffer) {
		self.GetWorldCorners(cornersBuffer);
		// Corners run bottom-left, top-left, top-right, bottom-right.
		return Rect.MinMaxRect(cornersBuffer[0].x, cornersBuffer[0].y, cornersBuffer[2].x, cornersBuffer[2].y);
	}
}
