// Stand-in for UnityEngine.AsyncOperation (engine): an asynchronous scene load; done at the end of the frame it is carried out.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool m_Done;
		float m_Progress;
		Action<AsyncOperation> m_Completed;

		public bool isDone => m_Done;
		public float progress => m_Progress;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		// As Unity: a handler added after completion is called at once.
		public event Action<AsyncOperation> completed
		{
			add { if (m_Done) value?.Invoke(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}

		internal void SetProgress(float value) => m_Progress = value;

		internal void Complete()
		{
			m_Done = true;
			m_Progress = 1f;
			var handlers = m_Completed;
			m_Completed = null;
			try { handlers?.Invoke(this); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
