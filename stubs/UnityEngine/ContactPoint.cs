// Stand-in for UnityEngine.ContactPoint (engine): one contact of a Collision; the normal points toward the receiving object.
namespace UnityEngine
{
	public struct ContactPoint
	{
		internal Vector3 m_Normal;

		public Vector3 normal => m_Normal;
	}
}
