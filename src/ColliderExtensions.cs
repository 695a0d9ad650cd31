/*
 * Copies a hitbox frame's offset and size onto a 2D box or capsule collider, leaving its other
 * settings unchanged.
 */
using UnityEngine;

public static class ColliderExtensions {

	public static void ApplyHitboxData(this BoxCollider2D self, HitboxFrame frame) {
		self.offset = frame.Offset;
		self.size = frame.Size;
	}

	public static void ApplyHitboxData(this CapsuleCollider2D self, HitboxFrame frame) {
		self.offset = frame.Offset;
		self.size = frame.Size;
	}
}
