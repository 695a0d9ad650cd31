// Stand-in for Unity's 2D colliders and contact data (the engine is not here and there is no solver): a collider keeps
// its settings and has a shape in the world (from its transform) that Physics2D's queries and IsTouchingLayers test.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }

	public sealed class PhysicsMaterial2D : Object
	{
		public float friction { get; set; } = 0.4f;
		public float bounciness { get; set; }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(true); } }

		/// <summary>The shape in world space, as convex pieces: each the hull of its points, grown by a radius.</summary>
		internal abstract IEnumerable<Physics2D.Piece> Pieces();

		internal Vector2 World(Vector2 local) { return transform.TransformPoint(offset + local); }
		internal float Scale { get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }

		/// <summary>Touching: within contact distance of an enabled collider on those layers that it may collide with.</summary>
		public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
		{
			if (!isActiveAndEnabled) return false;
			Rigidbody2D body = attachedRigidbody;
			Physics2D.Piece[] mine = Pieces().ToArray();
			return Physics2D.Colliders(layerMask, true).Any(o =>
			{
				if (o == this || Physics2D.GetIgnoreCollision(this, o) || Physics2D.GetIgnoreLayerCollision(gameObject.layer, o.gameObject.layer)) return false;
				// Two colliders on no body, or on the same one, do not touch.
				Rigidbody2D other = o.attachedRigidbody;
				if (body == null ? other == null : body == other) return false;
				Physics2D.Piece[] theirs = o.Pieces().ToArray();
				return mine.Any(a => theirs.Any(b => Physics2D.Cast(b, a, Vector2.zero, 0f, out _, out _, Physics2D.ContactOffset)));
			});
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override IEnumerable<Physics2D.Piece> Pieces()
		{
			Vector2 h = size / 2f;
			yield return new Physics2D.Piece(0f, World(-h), World(new Vector2(h.x, -h.y)), World(h), World(new Vector2(-h.x, h.y)));
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override IEnumerable<Physics2D.Piece> Pieces() { yield return new Physics2D.Piece(radius * Scale, World(Vector2.zero)); }
	}

	public sealed class CapsuleCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
		public CapsuleDirection2D direction { get; set; }
		internal override IEnumerable<Physics2D.Piece> Pieces()
		{
			Vector3 ls = transform.lossyScale;
			Vector2 s = new Vector2(size.x * Mathf.Abs(ls.x), size.y * Mathf.Abs(ls.y));
			bool vertical = direction == CapsuleDirection2D.Vertical;
			float r = (vertical ? s.x : s.y) / 2f, half = Mathf.Max(0f, (vertical ? s.y : s.x) / 2f - r);
			Vector2 axis = transform.rotation * (vertical ? Vector3.up : Vector3.right), c = World(Vector2.zero);
			yield return new Physics2D.Piece(r, c - axis * half, c + axis * half);
		}
	}

	/// <summary>A concave outline is taken as its convex hull here.</summary>
	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		internal override IEnumerable<Physics2D.Piece> Pieces() { yield return new Physics2D.Piece(0f, points.Select(World).ToArray()); }
	}

	public class Collision2D
	{
		public Collider2D collider { get; set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}
}
