// Stand-in for UnityEngine.SpriteRenderer (engine): sprite and tint; nothing is drawn.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
