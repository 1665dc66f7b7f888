// Stand-in for UnityEngine.UI.Image (engine): sprite, image type and fill amount; nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Filled = 3 }

		float fill = 1f;

		public Sprite sprite { get; set; }
		public Type type { get; set; }

		public float fillAmount
		{
			get => fill;
			set => fill = Mathf.Clamp01(value);
		}
	}
}
