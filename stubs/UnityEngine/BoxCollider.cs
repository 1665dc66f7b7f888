// Stand-in for UnityEngine.BoxCollider (engine): box given by center and size.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override void GetLocalShape(out Vector3 c, out Vector3 halfExtents) { c = center; halfExtents = size * 0.5f; }
	}
}
