// Stand-in for Unity's Physics2D (the engine is not here and there is no solver): settings are kept, Simulate does
// nothing, and queries are answered from the colliders that exist (enabled, active, on the mask's layers, triggers as
// queriesHitTriggers says) by their shapes. Every shape is a convex hull grown by a radius; a query shape is cast by
// a ray against the Minkowski difference of the two.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5, AllLayers = -1;
		internal const float ContactOffset = 0.01f;
		static readonly HashSet<(Collider2D, Collider2D)> _ignored = new HashSet<(Collider2D, Collider2D)>();
		static readonly int[] _layerIgnores = new int[32];

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool Simulate(float step) { return true; }

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
		{
			if (ignore) { _ignored.Add((collider1, collider2)); _ignored.Add((collider2, collider1)); }
			else { _ignored.Remove((collider1, collider2)); _ignored.Remove((collider2, collider1)); }
		}
		public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) { return _ignored.Contains((collider1, collider2)); }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { _layerIgnores[layer1] |= 1 << layer2; _layerIgnores[layer2] |= 1 << layer1; }
			else { _layerIgnores[layer1] &= ~(1 << layer2); _layerIgnores[layer2] &= ~(1 << layer1); }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (_layerIgnores[layer1] & (1 << layer2)) != 0; }

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(new Piece(origin), origin, direction, distance, layerMask);
		}
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return Cast(new Piece(start), start, end - start, (end - start).magnitude, layerMask);
		}
		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(new Piece(radius, origin), origin, direction, distance, layerMask);
		}
		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(Box(origin, size, angle), origin, direction, distance, layerMask);
		}
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) { return Cast(new Piece(radius, point), point, Vector2.zero, 0f, layerMask).collider; }
		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) { return Cast(Box(point, size, angle), point, Vector2.zero, 0f, layerMask).collider; }

		static Piece Box(Vector2 c, Vector2 size, float angle)
		{
			Quaternion q = Quaternion.Euler(0f, 0f, angle);
			Vector2 h = size / 2f;
			return new Piece(0f, c + (Vector2)(q * -h), c + (Vector2)(q * new Vector2(h.x, -h.y)), c + (Vector2)(q * h), c + (Vector2)(q * new Vector2(-h.x, h.y)));
		}

		/// <summary>The enabled colliders on active objects in the mask (triggers only when they count).</summary>
		internal static IEnumerable<Collider2D> Colliders(int layerMask, bool withTriggers)
		{
			return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (withTriggers || !c.isTrigger));
		}

		/// <summary>The first collider the query shape meets moving from where it is along the direction.</summary>
		static RaycastHit2D Cast(Piece shape, Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			Vector2 dir = direction.normalized;
			var best = new RaycastHit2D { distance = float.PositiveInfinity };
			foreach (Collider2D c in Colliders(layerMask, queriesHitTriggers))
				foreach (Piece p in c.Pieces())
				{
					if (!Cast(p, shape, dir, distance, out float t, out Vector2 n) || t >= best.distance) continue;
					Vector2 centroid = origin + dir * t;
					Vector2 support = shape.Points.OrderBy(v => Vector2.Dot(v, n)).First() - origin;
					best = new RaycastHit2D { collider = c, distance = t, normal = n, point = centroid + support - n * shape.Radius };
				}
			if (best.collider == null) best.distance = 0f;
			return best;
		}

		/// <summary>A convex piece of a shape: the hull of its points (counter-clockwise), grown by a radius.</summary>
		internal readonly struct Piece
		{
			public readonly Vector2[] Points;
			public readonly float Radius;
			public Piece(Vector2 point) : this(0f, point) { }
			public Piece(float radius, params Vector2[] points) { Radius = radius; Points = Hull(points); }
		}

		/// <summary>Moving <paramref name="q"/> along <paramref name="dir"/>, up to <paramref name="max"/>, where does it
		/// first come within reach of <paramref name="p"/>? Zero when they overlap already; the normal points out of p.</summary>
		internal static bool Cast(Piece p, Piece q, Vector2 dir, float max, out float t, out Vector2 normal, float slack = 0f)
		{
			Vector2[] m = Hull(p.Points.SelectMany(a => q.Points.Select(b => a - b)).ToArray());
			float r = p.Radius + q.Radius + slack;
			t = float.PositiveInfinity;
			normal = -dir;
			if (Distance(Vector2.zero, m) <= r) { t = 0f; return true; }
			if (dir == Vector2.zero) return false;
			for (int i = 0; i < m.Length; i++)
			{
				if (r > 0f)
				{
					// The rounded corner around each point.
					Vector2 v = m[i];
					float along = Vector2.Dot(v, dir), disc = r * r - (v.sqrMagnitude - along * along);
					float s = along - Mathf.Sqrt(Mathf.Max(disc, 0f));
					if (disc >= 0f && s >= 0f && s < t) { t = s; normal = (dir * s - v).normalized; }
				}
				if (m.Length < 2) continue;
				// Each edge moved out by the radius (wrapping round, a two-point hull's one edge is met from both sides).
				Vector2 a = m[i], e = m[(i + 1) % m.Length] - a, n = new Vector2(e.y, -e.x).normalized, a2 = a + n * r;
				float dn = Vector2.Dot(dir, n);
				if (dn >= 0f) continue;
				float at = Vector2.Dot(a2, n) / dn, u = Vector2.Dot(dir * at - a2, e) / e.sqrMagnitude;
				if (at >= 0f && at < t && u >= 0f && u <= 1f) { t = at; normal = n; }
			}
			return t <= max;
		}

		/// <summary>Distance from a point to a convex hull (zero inside).</summary>
		static float Distance(Vector2 x, Vector2[] hull)
		{
			if (hull.Length == 1) return (x - hull[0]).magnitude;
			bool inside = hull.Length > 2;
			float d = float.PositiveInfinity;
			for (int i = 0; i < hull.Length; i++)
			{
				Vector2 a = hull[i], e = hull[(i + 1) % hull.Length] - a;
				if (e.x * (x.y - a.y) - e.y * (x.x - a.x) < 0f) inside = false;
				float u = e.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(x - a, e) / e.sqrMagnitude) : 0f;
				d = Mathf.Min(d, (x - (a + e * u)).magnitude);
			}
			return inside ? 0f : d;
		}

		/// <summary>The convex hull, counter-clockwise (monotone chain); one or two points when that is all there is.</summary>
		static Vector2[] Hull(Vector2[] pts)
		{
			Vector2[] s = pts.Distinct().OrderBy(v => v.x).ThenBy(v => v.y).ToArray();
			if (s.Length < 3) return s;
			var h = new List<Vector2>();
			for (int pass = 0; pass < 2; pass++)
			{
				int start = h.Count;
				foreach (Vector2 v in pass == 0 ? s : s.Reverse())
				{
					while (h.Count >= start + 2 && Cross(h[h.Count - 2], h[h.Count - 1], v) <= 0f) h.RemoveAt(h.Count - 1);
					h.Add(v);
				}
				h.RemoveAt(h.Count - 1);
			}
			return h.Count < 2 ? s.Take(2).ToArray() : h.ToArray();
		}
		static float Cross(Vector2 o, Vector2 a, Vector2 b) { return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x); }
	}
}
