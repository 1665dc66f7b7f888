// Stand-in for UnityEngine.AnimatorStateInfo (engine): the state name, its length and how far it has played.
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
		public float length => DefaultLength;
		public int shortNameHash => Hash(name);
		public bool IsName(string name) => name == this.name || name == "Base Layer." + this.name;

		// Unity hashes state names with CRC32; any stable hash serves here.
		internal static int Hash(string s)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in s ?? "")
					h = (h ^ c) * 16777619;
				return (int)h;
			}
		}
	}
}
