// Stand-in for UnityEngine.SphereCollider (engine): sphere given by center and radius.
using System;

namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override void GetLocalShape(out Vector3 c, out Vector3 halfExtents) { c = center; halfExtents = new Vector3(radius, radius, radius); }

		// A sphere scales by its largest axis.
		internal override Vector3 ScaledHalfExtents(Vector3 halfExtents, Vector3 scale)
		{
			float s = Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
			return halfExtents * s;
		}
	}
}
