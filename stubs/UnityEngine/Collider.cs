// Stand-in for UnityEngine.Collider (engine): base of all colliders; its shape is its world axis-aligned bounds.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		private bool m_Enabled = true;
		private bool m_IsTrigger;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

		// World AABB of the shape, from the transform's position, rotation and scale.
		public Bounds bounds
		{
			get
			{
				GetLocalShape(out Vector3 center, out Vector3 halfExtents);
				Transform t = transform;
				Vector3 scale = WorldScale(t);
				Quaternion rot = t.rotation;
				Vector3 worldCenter = t.position + rot * Vector3.Scale(center, scale);
				if (Upright) rot = Quaternion.identity;
				Vector3 e = ScaledHalfExtents(halfExtents, scale);
				Vector3 ax = rot * Vector3.right, ay = rot * Vector3.up, az = rot * Vector3.forward;
				var ext = new Vector3(
					Math.Abs(ax.x) * e.x + Math.Abs(ay.x) * e.y + Math.Abs(az.x) * e.z,
					Math.Abs(ax.y) * e.x + Math.Abs(ay.y) * e.y + Math.Abs(az.y) * e.z,
					Math.Abs(ax.z) * e.x + Math.Abs(ay.z) * e.y + Math.Abs(az.z) * e.z);
				return new Bounds(worldCenter, ext * 2f);
			}
		}

		// Local center and half extents of the shape, before scale.
		internal virtual void GetLocalShape(out Vector3 center, out Vector3 halfExtents)
		{
			center = Vector3.zero;
			halfExtents = new Vector3(0.5f, 0.5f, 0.5f);
		}

		// A CharacterController's capsule stays upright whatever the transform's rotation.
		internal virtual bool Upright => false;

		internal virtual Vector3 ScaledHalfExtents(Vector3 halfExtents, Vector3 scale)
			=> new Vector3(halfExtents.x * Math.Abs(scale.x), halfExtents.y * Math.Abs(scale.y), halfExtents.z * Math.Abs(scale.z));

		internal static Vector3 WorldScale(Transform t)
		{
			Vector3 s = Vector3.one;
			for (Transform p = t; p != null; p = p.parent) s = Vector3.Scale(s, p.localScale);
			return s;
		}

		// True when this collider takes part in physics now.
		internal bool IsLive => this != null && m_Enabled && gameObject.activeInHierarchy;
	}
}
