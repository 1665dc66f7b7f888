// Stand-in for UnityEngine.SkinnedMeshRenderer (engine): a Renderer.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer { }
}
