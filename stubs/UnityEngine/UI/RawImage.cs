// Stand-in for UnityEngine.UI.RawImage (engine): shows a texture; nothing is drawn.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}
}
