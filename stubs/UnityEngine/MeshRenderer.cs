// Stand-in for UnityEngine.MeshRenderer (engine): a Renderer.
namespace UnityEngine
{
	public class MeshRenderer : Renderer { }
}
