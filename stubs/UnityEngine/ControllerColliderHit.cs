// Stand-in for UnityEngine.ControllerColliderHit (engine): what OnControllerColliderHit receives when CharacterController.Move touches a collider.
namespace UnityEngine
{
	public class ControllerColliderHit
	{
		internal Collider m_Collider;
		internal Vector3 m_MoveDirection;

		public GameObject gameObject => (object)m_Collider != null ? m_Collider.gameObject : null;
		public Vector3 moveDirection => m_MoveDirection;
	}
}
