// Stand-in for UnityEngine.Canvas (engine): the camera a canvas is drawn for; nothing is drawn.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}
}
