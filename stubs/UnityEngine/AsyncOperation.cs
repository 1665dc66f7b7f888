// Stand-in for UnityEngine.AsyncOperation (engine): an asynchronous scene load; done at the end of the frame it is carried out.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool m_Done;

		public bool isDone => m_Done;
		public bool allowSceneActivation { get; set; } = true;

		internal void Complete() => m_Done = true;
	}
}
