// Stand-in for UnityEngine.Behaviour (engine): a component that can be enabled; toggling it on an active object sends OnEnable/OnDisable.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_GameObject != null && !m_Destroyed) Engine.SyncComponent(this);
			}
		}

		public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
	}
}
