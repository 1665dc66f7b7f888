// Stand-in for UnityEngine.AnimatorStateInfo (engine): the state name and how far it has played.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal const float DefaultLength = 1f;
		readonly string name;

		internal AnimatorStateInfo(string name, float normalizedTime)
		{
			this.name = name ?? "";
			this.normalizedTime = normalizedTime;
		}

		public float normalizedTime { get; }
	}
}
