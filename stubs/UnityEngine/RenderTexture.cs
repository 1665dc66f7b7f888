// Stand-in for UnityEngine.RenderTexture (engine): a size a camera can target; nothing is rendered into it.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; set; }
	}
}
