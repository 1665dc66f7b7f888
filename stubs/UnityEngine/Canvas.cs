// Stand-in for UnityEngine.Canvas (engine): render mode and the camera a canvas is drawn for; nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
	}
}
