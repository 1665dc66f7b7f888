// Stand-in for UnityEngine.SceneManagement.Scene (engine): a registered scene's name and build index.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_Name;
		readonly int m_BuildIndex;

		internal Scene(int buildIndex, string name)
		{
			m_BuildIndex = buildIndex;
			m_Name = name;
		}

		public string name => m_Name ?? "";
		public int buildIndex => m_Name == null ? -1 : m_BuildIndex;

		/// <summary>
		/// Equality compares name and build index, unlike Unity, which compares the scene handle.
		/// </summary>
		public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Name == rhs.m_Name && lhs.m_BuildIndex == rhs.m_BuildIndex;
		public static bool operator !=(Scene lhs, Scene rhs) => !(lhs == rhs);
		public override bool Equals(object other) => other is Scene s && this == s;
		public override int GetHashCode() => m_BuildIndex;
		public override string ToString() => name;
	}
}
