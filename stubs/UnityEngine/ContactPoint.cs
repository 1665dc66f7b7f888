// Stand-in for UnityEngine.ContactPoint (engine): one contact of a Collision; the normal points toward the receiving object.
namespace UnityEngine
{
	public struct ContactPoint
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal Collider m_ThisCollider;
		internal Collider m_OtherCollider;
		internal float m_Separation;

		public Vector3 point => m_Point;
		public Vector3 normal => m_Normal;
		public Collider thisCollider => m_ThisCollider;
		public Collider otherCollider => m_OtherCollider;
		public float separation => m_Separation;
	}
}
