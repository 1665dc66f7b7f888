// Stand-in for UnityEngine.Rigidbody (engine): velocity and gravity integrated in Physics.Simulate, landing on the top of non-trigger colliders below.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		private Vector3 m_Velocity;
		private bool m_HasMovePosition;
		private Vector3 m_MovePosition;

		/// <summary>
		/// Step never reads mass; in Unity it weights forces and collisions.
		/// </summary>
		public float mass = 1f;
		public float drag = 0f;
		public bool useGravity = true;
		public bool isKinematic = false;
		public RigidbodyConstraints constraints = RigidbodyConstraints.None;

		public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }

		// Applied at the next physics step, as Unity does.
		public void MovePosition(Vector3 position) { m_MovePosition = position; m_HasMovePosition = true; }

		internal void Step(float dt)
		{
			Transform t = transform;
			if (m_HasMovePosition) { t.position = m_MovePosition; m_HasMovePosition = false; }
			Vector3 v = m_Velocity;
			if (isKinematic) return;

			if (useGravity) v += Physics.gravity * dt;
			if (drag > 0f) v *= Mathf.Clamp01(1f - drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;

			Vector3 delta = v * dt;
			// Only vertical motion meets colliders here; sideways motion passes through them,
			// unlike Unity, which collides on every axis.
			if (delta.y != 0f)
			{
				// The body's own non-trigger colliders give its extent; without any, it is a point.
				var own = new List<Collider>();
				foreach (var c in GetComponentsInChildren<Collider>())
					if (c.IsLive && !c.isTrigger && c.attachedRigidbody == this) own.Add(c);
				Bounds b = new Bounds(t.position, Vector3.zero);
				for (int i = 0; i < own.Count; i++) { if (i == 0) b = own[i].bounds; else b.Encapsulate(own[i].bounds); }
				b.center += new Vector3(delta.x, 0f, delta.z);

				var solids = new List<Collider>();
				var penetrating = new HashSet<Collider>();
				foreach (var c in Physics.LiveColliders())
				{
					if (c.isTrigger || own.Contains(c) || c.attachedRigidbody == this) continue;
					if (c is CharacterController cc && !cc.detectCollisions) continue;
					solids.Add(c);
					if (Physics.Penetrates(b, c.bounds)) penetrating.Add(c);
				}
				delta.y = Physics.ResolveVertical(b, delta.y, solids, penetrating, out Collider hit);
				if (hit != null) v.y = 0f;
			}
			m_Velocity = v;
			t.position = t.position + delta;
		}
	}
}
