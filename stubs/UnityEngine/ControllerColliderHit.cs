// Stand-in for UnityEngine.ControllerColliderHit (engine): what OnControllerColliderHit receives when CharacterController.Move touches a collider.
namespace UnityEngine
{
	public class ControllerColliderHit
	{
		internal CharacterController m_Controller;
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal Vector3 m_MoveDirection;
		internal float m_MoveLength;

		public CharacterController controller => m_Controller;
		public Collider collider => m_Collider;
		public Rigidbody rigidbody => (object)m_Collider != null ? m_Collider.attachedRigidbody : null;
		public GameObject gameObject => (object)m_Collider != null ? m_Collider.gameObject : null;
		public Transform transform => (object)m_Collider != null ? m_Collider.transform : null;
		public Vector3 point => m_Point;
		public Vector3 normal => m_Normal;
		public Vector3 moveDirection => m_MoveDirection;
		public float moveLength => m_MoveLength;
	}
}
