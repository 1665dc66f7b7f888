// Stand-in for UnityEngine.CharacterController (engine): an upright capsule moved by Move, stopped by non-trigger colliders (bounds), stepping up low ledges.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Collision here is box against box, using each collider's world bounds rather than Unity's
	/// capsule sweep. slopeLimit, skinWidth and SimpleMove have no counterpart, so a ramp is a step
	/// or a wall by height alone.
	/// </summary>
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public float stepOffset = 0.3f;
		public bool detectCollisions = true;

		private bool m_IsGrounded;
		private Vector3 m_Velocity;

		public bool isGrounded => m_IsGrounded;
		public Vector3 velocity => m_Velocity;

		internal override bool Upright => true;

		internal override void GetLocalShape(out Vector3 c, out Vector3 halfExtents)
		{
			c = center;
			halfExtents = CapsuleCollider.CapsuleHalfExtents(radius, height, 1, Vector3.one);
		}

		internal override Vector3 ScaledHalfExtents(Vector3 halfExtents, Vector3 scale)
			=> CapsuleCollider.CapsuleHalfExtents(radius, height, 1, scale);

		// Sideways motion first (x then z, each blocked or stepped up on its own), then vertical motion
		// stopped on the top of a collider below (grounded) or the bottom of one above.
		public CollisionFlags Move(Vector3 motion)
		{
			if (!IsLive) return CollisionFlags.None;
			Transform t = transform;
			Bounds start = bounds;
			var solids = new List<Collider>();
			var penetrating = new HashSet<Collider>();
			foreach (var c in Physics.LiveColliders())
			{
				if (c.isTrigger || Physics.InHierarchy(c.transform, t)) continue;
				if (c is CharacterController other && !other.detectCollisions) continue;
				solids.Add(c);
				if (Physics.Penetrates(start, c.bounds)) penetrating.Add(c);
			}

			var flags = CollisionFlags.None;
			var hits = new List<(Collider collider, Vector3 normal)>();
			Vector3 offset = Vector3.zero;
			// Unlike Unity's single sweep along the whole motion, x and z are tried in turn, so a
			// diagonal move blocked on one axis still slides along the other.
			for (int axis = 0; axis <= 2; axis += 2)
			{
				if (motion[axis] == 0f) continue;
				Vector3 trial = offset;
				trial[axis] += motion[axis];
				Collider blocker = null;
				float rise = 0f;
				foreach (var s in solids)
				{
					if (penetrating.Contains(s)) continue;
					Bounds sb = s.bounds;
					Bounds moved = Shift(start, trial);
					if (!Physics.Penetrates(moved, sb)) continue;
					float r = sb.max.y - moved.min.y;
					if (r <= stepOffset) rise = Math.Max(rise, r);
					else { blocker = s; break; }
				}
				if (blocker == null && rise > 0f)
				{
					trial.y += rise;
					Bounds raised = Shift(start, trial);
					foreach (var s in solids)
						if (!penetrating.Contains(s) && Physics.Penetrates(raised, s.bounds)) { blocker = s; break; }
				}
				if (blocker != null)
				{
					flags |= CollisionFlags.Sides;
					var n = Vector3.zero;
					n[axis] = motion[axis] > 0f ? -1f : 1f;
					hits.Add((blocker, n));
					continue;
				}
				offset = trial;
			}

			if (motion.y != 0f)
			{
				float dy = Physics.ResolveVertical(Shift(start, offset), motion.y, solids, penetrating, out Collider hit);
				offset.y += dy;
				if (hit != null)
				{
					flags |= motion.y < 0f ? CollisionFlags.Below : CollisionFlags.Above;
					hits.Add((hit, motion.y < 0f ? Vector3.up : Vector3.down));
				}
			}

			t.position = t.position + offset;
			m_IsGrounded = (flags & CollisionFlags.Below) != 0;
			m_Velocity = Time.deltaTime > 0f ? offset / Time.deltaTime : Vector3.zero;

			foreach (var (c, n) in hits)
			{
				if (c == null || this == null) continue;
				var hit = new ControllerColliderHit
				{
					m_Collider = c,
					m_MoveDirection = motion.normalized,
				};
				gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
			}
			return flags;
		}

		private static Bounds Shift(Bounds b, Vector3 offset) => new Bounds(b.center + offset, b.size);
	}
}
