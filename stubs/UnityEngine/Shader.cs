// Stand-in for UnityEngine.Shader (engine): only a name.
namespace UnityEngine
{
	public sealed class Shader : Object
	{
	}
}
