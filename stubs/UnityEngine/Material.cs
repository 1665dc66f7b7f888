// Stand-in for UnityEngine.Material (engine): name, shader, colour and main texture; nothing is drawn.
namespace UnityEngine
{
	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
		}

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}
}
