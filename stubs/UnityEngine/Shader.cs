// Stand-in for UnityEngine.Shader (engine): only a name.
namespace UnityEngine
{
	public sealed class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}
}
