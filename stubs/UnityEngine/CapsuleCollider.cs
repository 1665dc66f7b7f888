// Stand-in for UnityEngine.CapsuleCollider (engine): capsule given by center, radius, height and axis direction (0 X, 1 Y, 2 Z).
using System;

namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override void GetLocalShape(out Vector3 c, out Vector3 halfExtents)
		{
			c = center;
			halfExtents = CapsuleHalfExtents(radius, height, direction, Vector3.one);
		}

		internal override Vector3 ScaledHalfExtents(Vector3 halfExtents, Vector3 scale)
			=> CapsuleHalfExtents(radius, height, direction, scale);

		// The radius scales by the larger of the two cross axes, the height by the capsule's axis.
		internal static Vector3 CapsuleHalfExtents(float radius, float height, int direction, Vector3 scale)
		{
			float sx = Math.Abs(scale.x), sy = Math.Abs(scale.y), sz = Math.Abs(scale.z);
			float axisScale = direction == 0 ? sx : direction == 2 ? sz : sy;
			float crossScale = direction == 0 ? Math.Max(sy, sz) : direction == 2 ? Math.Max(sx, sy) : Math.Max(sx, sz);
			float r = radius * crossScale;
			float half = Math.Max(height * axisScale * 0.5f, r);
			var e = new Vector3(r, r, r);
			e[direction == 0 ? 0 : direction == 2 ? 2 : 1] = half;
			return e;
		}
	}
}
