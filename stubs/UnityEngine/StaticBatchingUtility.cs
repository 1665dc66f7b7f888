// Stand-in for UnityEngine.StaticBatchingUtility (engine): batching only affects drawing, so Combine does nothing.
namespace UnityEngine
{
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
