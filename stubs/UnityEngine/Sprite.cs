// Stand-in for UnityEngine.Sprite (engine): a named region of a texture; art is a blank placeholder.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		Sprite() { }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
			=> new Sprite { texture = texture, rect = rect, pivot = pivot };
	}
}
