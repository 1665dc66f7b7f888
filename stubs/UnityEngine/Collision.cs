// Stand-in for UnityEngine.Collision (engine): what OnCollisionEnter/Stay/Exit receive about the other collider.
namespace UnityEngine
{
	public class Collision
	{
		internal Collider m_Collider;
		internal Rigidbody m_Rigidbody;
		internal Vector3 m_RelativeVelocity;
		internal ContactPoint[] m_Contacts = new ContactPoint[0];

		public Collider collider => m_Collider;
		// As Unity: the other Rigidbody's object if it has one, else the other collider's (kept even once destroyed).
		public GameObject gameObject => (object)m_Rigidbody != null ? m_Rigidbody.gameObject : (object)m_Collider != null ? m_Collider.gameObject : null;
		public Vector3 relativeVelocity => m_RelativeVelocity;
		public ContactPoint[] contacts => m_Contacts;
	}
}
