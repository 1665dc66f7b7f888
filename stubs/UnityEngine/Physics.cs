// Stand-in for UnityEngine.Physics (engine): gravity, the per-frame step (Rigidbody integration, trigger/collision messages)
// and ray/sphere queries, all against the colliders' world bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;
		private const float Touch = 1e-3f;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers { get; set; } = true;

		private sealed class Contact
		{
			public Collider a, b;
			public bool trigger;
		}
		private static Dictionary<(int, int), Contact> s_Contacts = new Dictionary<(int, int), Contact>();

		// ---- Step ----

		public static void Simulate(float step)
		{
			foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
				if (rb != null && rb.gameObject.activeInHierarchy) rb.Step(step);

			var cols = LiveColliders();
			int n = cols.Count;
			var bounds = new Bounds[n];
			var rbs = new Rigidbody[n];
			var hasBody = new bool[n];
			for (int i = 0; i < n; i++)
			{
				bounds[i] = cols[i].bounds;
				rbs[i] = cols[i].attachedRigidbody;
				// As Unity: a disabled CharacterController is no body.
				hasBody[i] = rbs[i] != null || cols[i].GetComponentInParent<CharacterController>() is CharacterController cc && cc.IsLive;
			}

			var current = new Dictionary<(int, int), Contact>();
			for (int i = 0; i < n; i++)
			for (int j = i + 1; j < n; j++)
			{
				Collider a = cols[i], b = cols[j];
				if (a.gameObject == b.gameObject || (rbs[i] != null && rbs[i] == rbs[j])) continue;
				bool trigger = a.isTrigger || b.isTrigger;
				if (trigger)
				{
					if (!hasBody[i] && !hasBody[j]) continue;
				}
				else
				{
					// As Unity: a collision needs a non-kinematic Rigidbody on one side.
					bool dynamicA = rbs[i] != null && !rbs[i].isKinematic, dynamicB = rbs[j] != null && !rbs[j].isKinematic;
					if (!dynamicA && !dynamicB) continue;
					if (a is CharacterController ca && !ca.detectCollisions) continue;
					if (b is CharacterController cb && !cb.detectCollisions) continue;
				}
				// The test uses the bounding boxes, not the real shapes, so it can find contacts
				// Unity would not. Take two SphereColliders of radius 0.5 centred at (0,0,0) and
				// (0.9,0.9,0) that pass the body rules above: their boxes overlap by 0.1 on x and
				// y, so Enter is sent here. Their centres are about 1.27 apart, more than the sum
				// of the radii (1), so Unity reports no contact.
				if (!Touches(bounds[i], bounds[j])) continue;
				current[Key(a, b)] = new Contact { a = a, b = b, trigger = trigger };
			}

			var previous = s_Contacts;
			s_Contacts = current;
			foreach (var kv in current)
			{
				bool stay = previous.TryGetValue(kv.Key, out var old) && old.trigger == kv.Value.trigger;
				Notify(kv.Value, stay ? "Stay" : "Enter");
			}
			foreach (var kv in previous)
			{
				if (current.TryGetValue(kv.Key, out var now) && now.trigger == kv.Value.trigger) continue;
				// As Unity: a collider disabled, deactivated or destroyed while touching sends no exit.
				if (!kv.Value.a.IsLive || !kv.Value.b.IsLive) continue;
				// Nor does one moved into the other's body (parented under its Rigidbody, as carried food).
				var body = kv.Value.a.attachedRigidbody;
				if (body != null && body == kv.Value.b.attachedRigidbody) continue;
				Notify(kv.Value, "Exit");
			}
		}

		// Forgets all contacts (for a fresh start).
		internal static void ResetState() => s_Contacts = new Dictionary<(int, int), Contact>();

		private static (int, int) Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x, y) : (y, x);
		}

		private static void Notify(Contact c, string phase)
		{
			if (c.trigger)
			{
				Send(c.a, "OnTrigger" + phase, c.b);
				Send(c.b, "OnTrigger" + phase, c.a);
			}
			else
			{
				if (c.a != null) Send(c.a, "OnCollision" + phase, MakeCollision(c.a, c.b));
				if (c.b != null) Send(c.b, "OnCollision" + phase, MakeCollision(c.b, c.a));
			}
		}

		// To the collider's object, and to its Rigidbody's object when that is another one.
		private static void Send(Collider self, string message, object arg)
		{
			if (self == null) return;
			GameObject go = self.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (self == null) return;
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != go)
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		private static Collision MakeCollision(Collider self, Collider other)
		{
			var col = new Collision { m_Collider = other };
			if (other == null) return col;
			col.m_Rigidbody = other.attachedRigidbody;
			col.m_RelativeVelocity = VelocityOf(self) - VelocityOf(other);
			Bounds sb = self.bounds, ob = other.bounds;
			Vector3 lo = Vector3.Max(sb.min, ob.min), hi = Vector3.Min(sb.max, ob.max);
			Vector3 overlap = hi - lo;
			// Unity reports real contact points on the surfaces, but here the one contact holds
			// only a normal, taken along the axis of least box overlap. For example, with self
			// spanning y 0.5..1.5 and other spanning y -0.5..0.5, the overlaps are 1 on x and z
			// and 0 on y. The y axis wins, and self's centre (1) is at or above other's (0), so
			// the normal is (0,1,0).
			int axis = 0;
			for (int i = 1; i < 3; i++) if (overlap[i] < overlap[axis]) axis = i;
			var normal = Vector3.zero;
			normal[axis] = sb.center[axis] >= ob.center[axis] ? 1f : -1f;
			col.m_Contacts = new[]
			{
				new ContactPoint { m_Normal = normal }
			};
			return col;
		}

		private static Vector3 VelocityOf(Collider c)
		{
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null) return rb.velocity;
			return c is CharacterController cc ? cc.velocity : Vector3.zero;
		}

		// ---- Shared helpers (CharacterController, Rigidbody) ----

		internal static List<Collider> LiveColliders()
		{
			var list = new List<Collider>();
			foreach (var c in Object.FindObjectsOfType<Collider>())
				if (c != null && c.IsLive) list.Add(c);
			return list;
		}

		internal static bool InHierarchy(Transform t, Transform root)
		{
			for (; t != null; t = t.parent) if (t == root) return true;
			return false;
		}

		internal static bool Touches(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x + Touch && amax.x >= bmin.x - Touch && amin.y <= bmax.y + Touch && amax.y >= bmin.y - Touch
				&& amin.z <= bmax.z + Touch && amax.z >= bmin.z - Touch;
		}

		// Overlapping by more than the touch tolerance on every axis.
		internal static bool Penetrates(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x - Touch && amax.x > bmin.x + Touch && amin.y < bmax.y - Touch && amax.y > bmin.y + Touch
				&& amin.z < bmax.z - Touch && amax.z > bmin.z + Touch;
		}

		private static bool OverlapsXZ(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x - Touch && amax.x > bmin.x + Touch && amin.z < bmax.z - Touch && amax.z > bmin.z + Touch;
		}

		// How far box b may move by dy before it rests on the top of a solid below (dy < 0) or meets the
		// bottom of one above (dy > 0). A solid that already overlaps the box and whose top is below the
		// box's center lifts it out (dy < 0 only).
		internal static float ResolveVertical(Bounds b, float dy, List<Collider> solids, HashSet<Collider> penetrating, out Collider hit)
		{
			hit = null;
			float bottom = b.min.y, top = b.max.y;
			foreach (var s in solids)
			{
				Bounds sb = s.bounds;
				if (!OverlapsXZ(b, sb)) continue;
				bool inside = penetrating.Contains(s);
				if (dy < 0f)
				{
					float surface = sb.max.y;
					bool below = inside ? surface < b.center.y : surface <= bottom + Touch;
					if (below && surface - bottom > dy) { dy = surface - bottom; hit = s; }
				}
				else if (!inside)
				{
					float ceiling = sb.min.y;
					if (ceiling >= top - Touch && ceiling - top < dy) { dy = ceiling - top; hit = s; }
				}
			}
			return dy;
		}

		// ---- Queries ----

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false).Count > 0;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> First(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

		/// <summary>
		/// Cast sorts the hits, so they come back nearest first. Unity leaves the order of
		/// RaycastAll results undefined, so code that relies on the order here may not behave the
		/// same way in Unity.
		/// </summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

		// SphereCast misses colliders the sphere already overlaps at its start, as Unity's.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> First(Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

		// SphereCastAll includes colliders overlapped at the start, with distance 0 and point zero, as Unity's.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();

		private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q)
		{
			if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
			if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers))) return false;
			return true;
		}

		private static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = hits.Count > 0 ? hits[0] : default;
			return hits.Count > 0;
		}

		// A ray (radius 0) or swept sphere against each collider's bounds (grown by the radius); hits sorted by distance.
		// Colliders that contain the start are skipped, or reported at distance 0 when includeStart.
		private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, bool includeStart)
		{
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return hits;
			foreach (var c in LiveColliders())
			{
				if (!Accepts(c, layerMask, q)) continue;
				Bounds cb = c.bounds;
				Bounds b = cb;
				// Growing the box by the radius on every side gives square corners, not the
				// rounded ones of a true swept sphere. Take a box from (0,0,0) to (1,1,1) and a
				// radius of 0.5: the grown box spans -0.5..1.5. A sphere whose centre passes
				// (1.4,1.4,z) enters it, yet that centre is about 0.57 from the box's edge, more
				// than the radius, so Unity's sweep would miss.
				if (radius > 0f) b.Expand(radius * 2f);
				if (b.Contains(origin))
				{
					if (includeStart) hits.Add(new RaycastHit { m_Collider = c, m_Point = Vector3.zero, m_Normal = -dir, m_Distance = 0f });
					continue;
				}
				if (!RayBox(origin, dir, b, out float t, out Vector3 normal) || t > maxDistance) continue;
				Vector3 point = origin + dir * t;
				if (radius > 0f) point = cb.ClosestPoint(point);
				hits.Add(new RaycastHit { m_Collider = c, m_Point = point, m_Normal = normal, m_Distance = t });
			}
			hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
			return hits;
		}

		// Slab test from outside the box: entry distance and the normal of the face entered.
		private static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int entryAxis = -1;
			float entrySign = 0f;
			Vector3 lo = b.min, hi = b.max;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				float sign = -1f;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
				if (t1 > tMin) { tMin = t1; entryAxis = i; entrySign = sign; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			if (tMax < 0f || tMin < 0f || entryAxis < 0) return false;
			distance = tMin;
			normal[entryAxis] = entrySign;
			return true;
		}
	}
}
